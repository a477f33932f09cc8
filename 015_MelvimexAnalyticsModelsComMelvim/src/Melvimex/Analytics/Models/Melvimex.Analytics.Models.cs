/*
 * Defines the analytics payloads for the Snowplow .NET tracker: event classes whose public fields
 * carry an event's data, and context classes that implement IContext so they can be attached
 * alongside an event. Every class reports its Iglu schema URI through GetSchema. Json.NET
 * attributes map each PascalCase field to the snake_case key the schema expects, and
 * StringEnumConverter writes enum fields as member names. Context classes also build a
 * SelfDescribingJson that pairs the URI with the object, and expose GetData, which copies fields
 * by reflection. The classes share no state; callers fill the fields before the objects are
 * serialized.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Snowplow.Tracker.Models;
using Snowplow.Tracker.Models.Contexts;

namespace Melvimex.Analytics.Models
{
    namespace Com.Melvimex
    {
        /// <summary>
        /// Message-sent event payload. Unset value-type fields are sent as defaults, not left out:
        /// MessageIndex, AttachmentsCount and RecipientsCount go out as 0 and Medium as API, its
        /// first member. ExpirationAction and MessageId are nullable, so they can stay null.
        /// </summary>
        public class MelvimexMessageSent  {
            [Display (Name = "SenderUuid", Description = "The account UUID of the sender.")]
            [JsonProperty (PropertyName = "sender_uuid")]
            public string SenderUuid;
            [Display (Name = "ConversationUuid", Description = "The conversation UUID.")]
            [JsonProperty (PropertyName = "conversation_uuid")]
            public string ConversationUuid;
            /// <summary>
            /// A plain int with no range check, so a negative or unset index is serialized as
            /// given; an unset index reads as 0.
            /// </summary>
            [Display (Name = "MessageIndex", Description = "The message index within the conversation.")]
            [JsonProperty (PropertyName = "message_index")]
            public int MessageIndex;
            [Display (Name = "Medium", Description = "The medium through which the message has been sent.")]
            [JsonProperty (PropertyName = "medium")]
            public EMedium Medium;
            /// <summary>
            /// The converter on the enum type makes Json.NET write Medium as the member name, so
            /// SMTP_RELAY goes out as the string SMTP_RELAY rather than the number 2. Renaming a
            /// member therefore changes the wire value, and the new name must be one the schema
            /// allows.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EMedium 
            {
                [Description ("API")]
                API,
                [Description ("SMTP")]
                SMTP,
                [Description ("SMTP_RELAY")]
                SMTP_RELAY,
            }
            [Display (Name = "AttachmentsCount", Description = "The number of attachments.")]
            [JsonProperty (PropertyName = "attachments_count")]
            public int AttachmentsCount;
            [Display (Name = "RecipientsCount", Description = "The number of recipients.")]
            [JsonProperty (PropertyName = "recipients_count")]
            public int RecipientsCount;
            /// <summary>
            /// Held as a string rather than a DateTime, so the caller does the formatting and the
            /// serializer passes the text through unchanged; whether it is valid is decided by the
            /// date-time format the schema requires.
            /// </summary>
            [Display (Name = "ExpiresAt", Description = "The expiry date and time. (See https://json-schema.org/understanding-json-schema/reference/string.html#dates-and-times)")]
            [JsonProperty (PropertyName = "expires_at")]
            public string ExpiresAt;
            /// <summary>
            /// Nullable so that no action need be given when the message has no expiry; with
            /// Json.NET's default settings a null here is written as null, not dropped.
            /// </summary>
            [Display (Name = "ExpirationAction", Description = "The action which takes place on message expiration.")]
            [JsonProperty (PropertyName = "expiration_action")]
            public EExpirationAction? ExpirationAction;
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EExpirationAction 
            {
                [Description ("DELETE")]
                DELETE,
                [Description ("REVOKE")]
                REVOKE,
            }
            /// <summary>
            /// Nullable here, unlike the plain int MessageId in ProofOfDeliveryPdfRequested, so
            /// this event can go out before a database id exists.
            /// </summary>
            [Display (Name = "MessageId", Description = "The database identifier of the message.")]
            [JsonProperty (PropertyName = "message_id")]
            public int? MessageId;
            /// <summary>
            /// The same key appears in DraftValidation and the other message-sent class, so a sent
            /// event can be joined to the draft validations that came before it.
            /// </summary>
            [Display (Name = "DraftValidationTrackingId", Description = "The correlation uuid to match to a message sent event.")]
            [JsonProperty (PropertyName = "draft_validation_tracking_id")]
            public string DraftValidationTrackingId;
        

            /// <summary>
            /// The URI takes the form iglu:vendor/name/jsonschema/MODEL-REVISION-ADDITION, so 1-0-4
            /// means model 1, revision 0, addition 4. Adding, removing or retyping a field needs a
            /// schema version that accepts the new shape. As a method it is never serialized into
            /// the payload.
            /// </summary>
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/melvimex_message_sent/jsonschema/1-0-4";
            }
        }
        
        /// <summary>
        /// One entry in WordlistTriggered's list. Inside that list it becomes a plain JSON object,
        /// and its own schema URI is not embedded, because Json.NET writes fields and not method
        /// results.
        /// </summary>
        public class Triggeredwordlistsitem  {
            [Display (Name = "WordListName", Description = "The human-readable name of the wordlist that was matched.")]
            [JsonProperty (PropertyName = "word_list_name")]
            public string WordListName;
            /// <summary>
            /// Both counts are double, so Json.NET writes a count of 3 as 3.0. For matched words
            /// [tax, tax, fraud] the distinct count is 2 and the total is 3, because the total
            /// includes repeats.
            /// </summary>
            [Display (Name = "DistinctNumberOfWordsMatched", Description = "The distinct number of words from the wordlist that were matched.")]
            [JsonProperty (PropertyName = "distinct_number_of_words_matched")]
            public double DistinctNumberOfWordsMatched;
            [Display (Name = "TotalNumberOfWordsMatched", Description = "The total number of words from the wordlist that were matched, potentially including duplicates.")]
            [JsonProperty (PropertyName = "total_number_of_words_matched")]
            public double TotalNumberOfWordsMatched;
            /// <summary>
            /// A null list is written as JSON null, and an empty list as []. Nothing here checks
            /// that its length agrees with TotalNumberOfWordsMatched.
            /// </summary>
            [Display (Name = "WordsMatched", Description = "The words from the message matched with the wordlist (may contain duplicates).")]
            [JsonProperty (PropertyName = "words_matched")]
            public List<string> WordsMatched;
            [Display (Name = "IsSentSecurely", Description = "Whether the message that triggered the wordlist was sent securely or not.")]
            [JsonProperty (PropertyName = "is_sent_securely")]
            public bool IsSentSecurely;
            /// <summary>
            /// Set by the caller; the class does not know the threshold or cut the list itself.
            /// </summary>
            [Display (Name = "HasStoppedEarly", Description = "Whether the word matching was stopped when the early stopping threshold was reached.")]
            [JsonProperty (PropertyName = "has_stopped_early")]
            public bool HasStoppedEarly;
            [Display (Name = "HasRuleEnabled", Description = "Whether the user has any enabled business rules connected to the matched wordlists.")]
            [JsonProperty (PropertyName = "has_rule_enabled")]
            public bool HasRuleEnabled;
        

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/TriggeredWordlistsItem/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// Wraps the entries in one event, one entry per wordlist the message matched. Leaving the
        /// list null sends triggered_wordlists as null rather than an empty array.
        /// </summary>
        public class WordlistTriggered  {
            [Display (Name = "TriggeredWordlists", Description = "Information on all the wordlists triggered by the message.")]
            [JsonProperty (PropertyName = "triggered_wordlists")]
            public List<Triggeredwordlistsitem> TriggeredWordlists;

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/wordlist_triggered/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// UpdatedRole is a non-nullable enum, so an instance left unset reports SIGNER, its first
        /// member.
        /// </summary>
        public class SignRecipientRoleUpdated  {
            [Display (Name = "RecipientUuid", Description = "The account UUID of the recipient.")]
            [JsonProperty (PropertyName = "recipient_uuid")]
            public string RecipientUuid;
            /// <summary>
            /// The class only carries this value; any hashing or salting happens before it is
            /// assigned.
            /// </summary>
            [Display (Name = "RecipientCorrelationId", Description = "A salted hash of the recipient's email address.")]
            [JsonProperty (PropertyName = "recipient_correlation_id")]
            public string RecipientCorrelationId;
            [Display (Name = "UpdatedRole", Description = "The way the recipient state was changed by the user.")]
            [JsonProperty (PropertyName = "updated_role")]
            public EUpdatedRole UpdatedRole;
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EUpdatedRole 
            {
                [Description ("SIGNER")]
                SIGNER,
                [Description ("VIEWER")]
                VIEWER,
            }

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/sign_recipient_role_updated/jsonschema/1-0-1";
            }
        }
        
        /// <summary>
        /// An unset PlaceholderType reports SIGNATURE, and PageNumber stays null until a page is
        /// given. Nothing checks that the page falls within the document's TotalPages from
        /// DocumentContext.
        /// </summary>
        public class SignPlaceholderDefined  {
            [Display (Name = "PlaceholderType", Description = "The type of the placeholder.")]
            [JsonProperty (PropertyName = "placeholder_type")]
            public EPlaceholderType PlaceholderType;
            /// <summary>
            /// Serialized as the names SIGNATURE, TEXT and DATE. Adding a member needs a schema
            /// revision that allows the new string.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EPlaceholderType 
            {
                [Description ("SIGNATURE")]
                SIGNATURE,
                [Description ("TEXT")]
                TEXT,
                [Description ("DATE")]
                DATE,
            }
            [Display (Name = "RecipientUuid", Description = "The account UUID of the recipient the placeholder is assigned to.")]
            [JsonProperty (PropertyName = "recipient_uuid")]
            public string RecipientUuid;
            [Display (Name = "RecipientCorrelationId", Description = "A salted hash of the recipient's email address.")]
            [JsonProperty (PropertyName = "recipient_correlation_id")]
            public string RecipientCorrelationId;
            [Display (Name = "PageNumber", Description = "The number of the page on which the placeholder was defined.")]
            [JsonProperty (PropertyName = "page_number")]
            public int? PageNumber;

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/sign_placeholder_defined/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// UpdateType defaults to ADDED when left unset. Recipients are identified by account UUID,
        /// by hashed address, or both; neither field is required by this class.
        /// </summary>
        public class RecipientUpdated  {
            [Display (Name = "RecipientUuid", Description = "The account UUID of the recipient.")]
            [JsonProperty (PropertyName = "recipient_uuid")]
            public string RecipientUuid;
            [Display (Name = "RecipientCorrelationId", Description = "A salted hash of the recipient's email address.")]
            [JsonProperty (PropertyName = "recipient_correlation_id")]
            public string RecipientCorrelationId;
            [Display (Name = "UpdateType", Description = "The way the recipient state was changed by the user.")]
            [JsonProperty (PropertyName = "update_type")]
            public EUpdateType UpdateType;
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EUpdateType 
            {
                [Description ("ADDED")]
                ADDED,
                [Description ("REMOVED")]
                REMOVED,
            }

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/recipient_updated/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// An unset ReportType reports DELIVERY_REPORT. MessageId is a plain int here, so an unset
        /// id goes out as 0 rather than null.
        /// </summary>
        public class ProofOfDeliveryPdfRequested  {
            [Display (Name = "ReportType", Description = "Report type either Delivery or Receipt.")]
            [JsonProperty (PropertyName = "report_type")]
            public EReportType ReportType;
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EReportType 
            {
                [Description ("DELIVERY_REPORT")]
                DELIVERY_REPORT,
                [Description ("RECEIPT_REPORT")]
                RECEIPT_REPORT,
            }
            [Display (Name = "ConversationUuid", Description = "The conversation UUID.")]
            [JsonProperty (PropertyName = "conversation_uuid")]
            public string ConversationUuid;
            [Display (Name = "MessageId", Description = "Unique id for message within the conversation.")]
            [JsonProperty (PropertyName = "message_id")]
            public int MessageId;

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/proof_of_delivery_pdf_requested/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// The same shape as MelvimexMessageSent without the conversation, medium or expiry fields.
        /// DraftValidationTrackingId links it to DraftValidation in the same way.
        /// </summary>
        public class NonMelvimexMessageSent  {
            [Display (Name = "SenderUuid", Description = "The account UUID of the sender.")]
            [JsonProperty (PropertyName = "sender_uuid")]
            public string SenderUuid;
            [Display (Name = "AttachmentsCount", Description = "The number of attachments.")]
            [JsonProperty (PropertyName = "attachments_count")]
            public int AttachmentsCount;
            [Display (Name = "RecipientsCount", Description = "The number of recipients.")]
            [JsonProperty (PropertyName = "recipients_count")]
            public int RecipientsCount;
            [Display (Name = "DraftValidationTrackingId", Description = "The correlation uuid to match to a message sent event.")]
            [JsonProperty (PropertyName = "draft_validation_tracking_id")]
            public string DraftValidationTrackingId;

            /// <summary>
            /// The schema name differs from the message-sent class's schema, so the two events stay
            /// separate even though they share sender, count and tracking-id keys.
            /// </summary>
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/non_melvimex_message_sent/jsonschema/1-0-3";
            }
        }
        
        /// <summary>
        /// Describes an email accepted by the gateway, identifying the sender only by a hashed
        /// address and a domain. Nothing enforces that the To, Cc and Bcc counts add up to
        /// TotalRecipientsCount; 2 To, 1 Cc and 1 Bcc would be expected to sit beside a total of 4,
        /// but any values are sent as given.
        /// </summary>
        public class GatewayEmailSubmitted  {
            [Display (Name = "SenderEmailAddressAnonymized", Description = "The anonymized (salted hash) e-mail address of the sender.")]
            [JsonProperty (PropertyName = "sender_email_address_anonymized")]
            public string SenderEmailAddressAnonymized;
            [Display (Name = "SenderEmailDomain", Description = "The email domain of the sender.")]
            [JsonProperty (PropertyName = "sender_email_domain")]
            public string SenderEmailDomain;
            /// <summary>
            /// Header identifiers are kept as raw strings. A missing In-Reply-To is represented by
            /// null, which is written as null.
            /// </summary>
            [Display (Name = "MimeMessageId", Description = "The original MIME message id of the email, as defined in the message-id email header.")]
            [JsonProperty (PropertyName = "mime_message_id")]
            public string MimeMessageId;
            [Display (Name = "EmailInReplyToId", Description = "The original in-reply-to id of the email.")]
            [JsonProperty (PropertyName = "email_in_reply_to_id")]
            public string EmailInReplyToId;
            [Display (Name = "AttachmentsCount", Description = "The number of attachments.")]
            [JsonProperty (PropertyName = "attachments_count")]
            public int AttachmentsCount;
            [Display (Name = "TotalRecipientsCount", Description = "The total number of recipients.")]
            [JsonProperty (PropertyName = "total_recipients_count")]
            public int TotalRecipientsCount;
            [Display (Name = "ToRecipientsCount", Description = "The total number of recipients.")]
            [JsonProperty (PropertyName = "to_recipients_count")]
            public int ToRecipientsCount;
            [Display (Name = "CcRecipientsCount", Description = "The number of CC recipients.")]
            [JsonProperty (PropertyName = "cc_recipients_count")]
            public int CcRecipientsCount;
            [Display (Name = "BccRecipientsCount", Description = "The number of BCC recipients.")]
            [JsonProperty (PropertyName = "bcc_recipients_count")]
            public int BccRecipientsCount;

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/gateway_email_submitted/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// Context attached beside an event, describing one email header. Nothing here ties
        /// HeaderValue to IsWhitelisted, so whoever fills the object decides whether to leave
        /// HeaderValue null for headers that are not whitelisted.
        /// </summary>
        public class EmailHeaderContext : IContext {
            [Display (Name = "HeaderName", Description = "The name of the email header.")]
            [JsonProperty (PropertyName = "header_name")]
            public string HeaderName;
            [Display (Name = "HeaderValue", Description = "The value of the email header. Only included for whitelisted headers for privacy reasons.")]
            [JsonProperty (PropertyName = "header_value")]
            public string HeaderValue;
            [Display (Name = "IsWhitelisted", Description = "Is the header value explicitly whitelisted by Melvimex for data collection?")]
            [JsonProperty (PropertyName = "is_whitelisted")]
            public bool IsWhitelisted;
        

            /// <summary>
            /// Passes this object itself as the data of the self-describing JSON, so its Json.NET
            /// attributes determine the keys. The URI literal repeats GetSchema's and must change
            /// with it.
            /// </summary>
            public virtual SelfDescribingJson GetJson()
            {
                var o = "iglu:com.melvimex/email_header_context/jsonschema/1-0-0";
                return new SelfDescribingJson(o, this);
            }

            /// <summary>
            /// Builds a dictionary through reflection. GetType().GetFields() with no arguments
            /// returns the public fields, and GetType() gives the runtime type, so a subclass's
            /// public fields are included. Keys are C# field names such as HeaderName, not JSON
            /// names such as header_name. Values are boxed as read: an unset bool gives false, and
            /// a null string stays null.
            /// </summary>
            public virtual Dictionary<string,object> GetData()
            {
                var fields = GetType().GetFields();
                var dict = new Dictionary<string,object>();
                foreach (var f in fields)
                {
                    dict.Add(f.Name, f.GetValue(this));
                }
                return dict;
            }
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/email_header_context/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// Draft-validation event. Its URI is model 2, so consumers treat it as incompatible with
        /// any model-1 data. DraftRank counts from 0, so a message validated three times produces
        /// ranks 0, 1 and 2, with the last rank expected to precede the sent event that carries the
        /// same tracking id.
        /// </summary>
        public class DraftValidation  {
            [Display (Name = "SenderUuid", Description = "The account UUID of the sender.")]
            [JsonProperty (PropertyName = "sender_uuid")]
            public string SenderUuid;
            [Display (Name = "DraftValidationTrackingId", Description = "The correlation uuid to match to a message sent event.")]
            [JsonProperty (PropertyName = "draft_validation_tracking_id")]
            public string DraftValidationTrackingId;
            /// <summary>
            /// Distinguishes a tracking id produced by the client from one generated elsewhere. A
            /// default false therefore marks the id as not produced by the client.
            /// </summary>
            [Display (Name = "IsTrackingIdFromClient", Description = "Is true if draft_validation_tracking_id was produced by the client.")]
            [JsonProperty (PropertyName = "is_tracking_id_from_client")]
            public bool IsTrackingIdFromClient;
            [Display (Name = "AttachmentsCount", Description = "The number of attachments.")]
            [JsonProperty (PropertyName = "attachments_count")]
            public int AttachmentsCount;
            [Display (Name = "RecipientsCount", Description = "The number of recipients.")]
            [JsonProperty (PropertyName = "recipients_count")]
            public int RecipientsCount;
            [Display (Name = "DraftRank", Description = "The rank of the draft event, where 0 refers to the first draft validation event of a given message")]
            [JsonProperty (PropertyName = "draft_rank")]
            public int DraftRank;
        

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/draft_validation/jsonschema/2-0-0";
            }
        }
        
        /// <summary>
        /// The smallest context, carrying a single domain name string with no validation of its
        /// format.
        /// </summary>
        public class DomainContext : IContext {
            [Display (Name = "DomainName", Description = "A domain name.")]
            [JsonProperty (PropertyName = "domain_name")]
            public string DomainName;
        

            public virtual SelfDescribingJson GetJson()
            {
                var o = "iglu:com.melvimex/domain_context/jsonschema/1-0-0";
                return new SelfDescribingJson(o, this);
            }

            /// <summary>
            /// Yields a single entry keyed DomainName, the C# field name rather than the
            /// domain_name key that GetJson's serialization uses.
            /// </summary>
            public virtual Dictionary<string,object> GetData()
            {
                var fields = GetType().GetFields();
                var dict = new Dictionary<string,object>();
                foreach (var f in fields)
                {
                    dict.Add(f.Name, f.GetValue(this));
                }
                return dict;
            }
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/domain_context/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// DocumentUpdated defaults its Action to ADDED when it is unset. The sender and document
        /// are linked only by the two UUID strings.
        /// </summary>
        public class DocumentUpdated  {
            [Display (Name = "DocumentUuid", Description = "The uuid of the document.")]
            [JsonProperty (PropertyName = "document_uuid")]
            public string DocumentUuid;
            [Display (Name = "SenderUuid", Description = "The account UUID of the sender.")]
            [JsonProperty (PropertyName = "sender_uuid")]
            public string SenderUuid;
            [Display (Name = "Action", Description = "The way the document state was changed by the user.")]
            [JsonProperty (PropertyName = "action")]
            public EAction Action;
            /// <summary>
            /// The five members are written as their names. Inserting a member in the middle
            /// changes only the numeric values, which the converter never emits, but it does change
            /// which member an unset field defaults to if inserted first.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EAction 
            {
                [Description ("ADDED")]
                ADDED,
                [Description ("REMOVED")]
                REMOVED,
                [Description ("PREPARED")]
                PREPARED,
                [Description ("SIGNED")]
                SIGNED,
                [Description ("DECLINED")]
                DECLINED,
            }

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/document_updated/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// An unset DocumentType reports ORIGINAL, its first member.
        /// </summary>
        public class DocumentDownloaded  {
            [Display (Name = "DocumentUuid", Description = "The uuid of the document.")]
            [JsonProperty (PropertyName = "document_uuid")]
            public string DocumentUuid;
            [Display (Name = "DocumentType", Description = "The type of the document that is downloaded.")]
            [JsonProperty (PropertyName = "document_type")]
            public EDocumentType DocumentType;
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EDocumentType 
            {
                [Description ("ORIGINAL")]
                ORIGINAL,
                [Description ("SIGNED")]
                SIGNED,
                [Description ("AUDIT")]
                AUDIT,
            }

            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/document_downloaded/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// Context describing a document's state at the time of an action. An unset status reports
        /// DRAFT, and TotalPages stays null until it is known.
        /// </summary>
        public class DocumentContext : IContext {
            [Display (Name = "DocumentUuid", Description = "The uuid of the document.")]
            [JsonProperty (PropertyName = "document_uuid")]
            public string DocumentUuid;
            [Display (Name = "DocumentStatus", Description = "The status of the document when the action occurred.")]
            [JsonProperty (PropertyName = "document_status")]
            public EDocumentStatus DocumentStatus;
            /// <summary>
            /// The six statuses are written as names. The enum carries no order, so the class does
            /// not check that status moves from DRAFT towards SEALED.
            /// </summary>
            [JsonConverter(typeof(StringEnumConverter))]
            public enum EDocumentStatus 
            {
                [Description ("DRAFT")]
                DRAFT,
                [Description ("CREATOR_SIGNED")]
                CREATOR_SIGNED,
                [Description ("PREPARED")]
                PREPARED,
                [Description ("SIGNING")]
                SIGNING,
                [Description ("FAILED")]
                FAILED,
                [Description ("SEALED")]
                SEALED,
            }
            [Display (Name = "TotalPages", Description = "The total number of pages of the document.")]
            [JsonProperty (PropertyName = "total_pages")]
            public int? TotalPages;

            public virtual SelfDescribingJson GetJson()
            {
                var o = "iglu:com.melvimex/document_context/jsonschema/1-0-1";
                return new SelfDescribingJson(o, this);
            }

            /// <summary>
            /// The enum StringEnumConverter does not act on this path: a SEALED status goes into
            /// the dictionary as the enum value, not the string SEALED, and a null TotalPages goes
            /// in as null.
            /// </summary>
            public virtual Dictionary<string,object> GetData()
            {
                var fields = GetType().GetFields();
                var dict = new Dictionary<string,object>();
                foreach (var f in fields)
                {
                    dict.Add(f.Name, f.GetValue(this));
                }
                return dict;
            }
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/document_context/jsonschema/1-0-1";
            }
        }
        
        /// <summary>
        /// Records who acted on whose behalf. Both UUIDs are plain strings, and nothing stops them
        /// from being equal or null.
        /// </summary>
        public class DelegationContext : IContext {
            [Display (Name = "DelegatedFromAccountUuid", Description = "The UUID of the account that delegated its session.")]
            [JsonProperty (PropertyName = "delegated_from_account_uuid")]
            public string DelegatedFromAccountUuid;
            [Display (Name = "DelegatedToAccountUuid", Description = "The UUID of the account acting on behalf of the account delegating its session.")]
            [JsonProperty (PropertyName = "delegated_to_account_uuid")]
            public string DelegatedToAccountUuid;
        

            public virtual SelfDescribingJson GetJson()
            {
                var o = "iglu:com.melvimex/delegation_context/jsonschema/1-0-0";
                return new SelfDescribingJson(o, this);
            }

            /// <summary>
            /// Produces two entries keyed DelegatedFromAccountUuid and DelegatedToAccountUuid, in
            /// the order reflection returns the fields.
            /// </summary>
            public virtual Dictionary<string,object> GetData()
            {
                var fields = GetType().GetFields();
                var dict = new Dictionary<string,object>();
                foreach (var f in fields)
                {
                    dict.Add(f.Name, f.GetValue(this));
                }
                return dict;
            }
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/delegation_context/jsonschema/1-0-0";
            }
        }
        
        /// <summary>
        /// BccOfConversationUuid is filled only where a conversation derives from another;
        /// otherwise it stays null and is written as null.
        /// </summary>
        public class ConversationContext : IContext {
            [Display (Name = "ConversationUuid", Description = "The conversation UUID.")]
            [JsonProperty (PropertyName = "conversation_uuid")]
            public string ConversationUuid;
            [Display (Name = "BccOfConversationUuid", Description = "The original conversation UUID.")]
            [JsonProperty (PropertyName = "bcc_of_conversation_uuid")]
            public string BccOfConversationUuid;
        

            public virtual SelfDescribingJson GetJson()
            {
                var o = "iglu:com.melvimex/conversation_context/jsonschema/1-0-1";
                return new SelfDescribingJson(o, this);
            }

            /// <summary>
            /// Returns both UUIDs under their C# field names, and a null BccOfConversationUuid
            /// becomes a null value, not a missing key.
            /// </summary>
            public virtual Dictionary<string,object> GetData()
            {
                var fields = GetType().GetFields();
                var dict = new Dictionary<string,object>();
                foreach (var f in fields)
                {
                    dict.Add(f.Name, f.GetValue(this));
                }
                return dict;
            }
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/conversation_context/jsonschema/1-0-1";
            }
        }
        
        /// <summary>
        /// Context describing one attachment. Mime type and extension are separate strings, and the
        /// class does not check that they agree.
        /// </summary>
        public class AttachmentPropertiesContext : IContext {
            [Display (Name = "AttachmentMimeType", Description = "The mime type of the attachment")]
            [JsonProperty (PropertyName = "attachment_mime_type")]
            public string AttachmentMimeType;
            [Display (Name = "AttachmentExtension", Description = "The extension of the attachment")]
            [JsonProperty (PropertyName = "attachment_extension")]
            public string AttachmentExtension;
            /// <summary>
            /// As an int? the size tops out at 2,147,483,647 bytes, just under 2 GiB. A larger file
            /// cannot be stored here without overflow in the caller's conversion, and an unknown
            /// size stays null.
            /// </summary>
            [Display (Name = "AttachmentFileSize", Description = "The file size of the attachment in bytes")]
            [JsonProperty (PropertyName = "attachment_file_size")]
            public int? AttachmentFileSize;
        

            public virtual SelfDescribingJson GetJson()
            {
                var o = "iglu:com.melvimex/attachment_properties_context/jsonschema/1-0-0";
                return new SelfDescribingJson(o, this);
            }

            /// <summary>
            /// Reads the same three fields through reflection, so AttachmentFileSize appears as a
            /// boxed int or as null.
            /// </summary>
            public virtual Dictionary<string,object> GetData()
            {
                var fields = GetType().GetFields();
                var dict = new Dictionary<string,object>();
                foreach (var f in fields)
                {
                    dict.Add(f.Name, f.GetValue(this));
                }
                return dict;
            }
            public virtual string GetSchema()
            {
                return "iglu:com.melvimex/attachment_properties_context/jsonschema/1-0-0";
            }
        }
    }
}
