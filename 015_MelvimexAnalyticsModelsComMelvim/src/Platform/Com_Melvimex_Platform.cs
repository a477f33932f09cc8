/*
 * Defines platform-side analytics payloads. These are the business rule violation and business
 * rule triggered contexts, the AMS message metadata context, two event bodies (API key used, AMS
 * message submitted), and two holder classes that group the contexts sent with those events under
 * snake_case JSON keys. Each context follows the same IContext pattern: GetJson wraps the instance
 * with a hard-coded Iglu URI in a SelfDescribingJson, GetData reflects the public fields into a
 * dictionary keyed by C# names, and GetSchema repeats the URI. Enums are nested in each class and
 * carry StringEnumConverter, so they serialize as member names. Nullable fields keep a value that
 * was never set apart from false or from the first enum member.
 */
using System.Collections.Generic;
using Snowplow.Tracker.Models;
using Snowplow.Tracker.Models.Contexts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters; 
using System.ComponentModel.DataAnnotations; 
using System;
using System.Reflection;

namespace Melvimex.Analytics.Models.Com.Melvimex.Platform
{
    /// <summary>
    /// Describes one violated rule. Most optional details are nullable here (BusinessRuleType and
    /// the three Is flags). In BusinessRuleTriggeredContext the same fields are non-nullable and
    /// always hold a value, such as false or STATIC, even when never assigned.
    /// </summary>
    public class BusinessRuleViolationContext : IContext
    {
        [Display(Name = "BusinessRuleId", Description = "The ID of the business rule that is violated, e.g. `attachments:ssn`.")]
        [JsonProperty(PropertyName = "business_rule_id", Required = Required.Default)]
        public string BusinessRuleId;
        /// <summary>
        /// Nested enums are separate types in each class. This EViolationLevel and
        /// BusinessRuleTriggeredContext.EViolationLevel do not convert implicitly, so copying a
        /// value between the two contexts needs an explicit cast or a lookup by name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EViolationLevel
        {
        [System.ComponentModel.Description("ERROR")]
                    ERROR, 
            
            [System.ComponentModel.Description("WARNING")]
                    WARNING, 
            
            [System.ComponentModel.Description("SUGGESTION")]
                    SUGGESTION, 
            
            [System.ComponentModel.Description("AUDIT")]
                    AUDIT }
        /// <summary>
        /// Non-nullable, so an unset level reads ERROR, the first member, with value 0.
        /// </summary>
        [Display(Name = "ViolationLevel", Description = "Determines how the violation is shown in the UI.")]
        [JsonProperty(PropertyName = "violation_level", Required = Required.Default)]
        public EViolationLevel ViolationLevel;
        /// <summary>
        /// Plain bool; when unset it reads false, which means non-blocking.
        /// </summary>
        [Display(Name = "IsBlocking", Description = "Whether or not the business rule violation will block message sending.")]
        [JsonProperty(PropertyName = "is_blocking", Required = Required.Default)]
        public bool IsBlocking;
        
        /// <summary>
        /// Serialized as the member name by StringEnumConverter, e.g. FILES_TO_RECIPIENTS rather
        /// than its number 2.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EViolationType
        {
        [System.ComponentModel.Description("ACCESS_RIGHTS")]
                    ACCESS_RIGHTS, 
            
            [System.ComponentModel.Description("BCC_RECIPIENTS")]
                    BCC_RECIPIENTS, 
            
            [System.ComponentModel.Description("FILES_TO_RECIPIENTS")]
                    FILES_TO_RECIPIENTS, 
            
            [System.ComponentModel.Description("FILES")]
                    FILES, 
            
            [System.ComponentModel.Description("TO_RECIPIENTS")]
                    TO_RECIPIENTS, 
            
            [System.ComponentModel.Description("UNSECURED_RECIPIENTS")]
                    UNSECURED_RECIPIENTS, 
            
            [System.ComponentModel.Description("WITH_TRANSPORT")]
                    WITH_TRANSPORT, 
            
            [System.ComponentModel.Description("TRUSTED_RECIPIENTS")]
                    TRUSTED_RECIPIENTS }
        /// <summary>
        /// The field cannot be null, so it defaults to ACCESS_RIGHTS when never assigned.
        /// </summary>
        [Display(Name = "ViolationType", Description = "Determines the possible ways to resolve the violation.")]
        [JsonProperty(PropertyName = "violation_type", Required = Required.Default)]
        public EViolationType ViolationType;
        /// <summary>
        /// Two members only, so an unset ViolationCategory becomes HUMAN_ERROR.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EViolationCategory
        {
        [System.ComponentModel.Description("HUMAN_ERROR")]
                    HUMAN_ERROR, 
            
            [System.ComponentModel.Description("SECURITY_COMPLIANCE")]
                    SECURITY_COMPLIANCE }
        [Display(Name = "ViolationCategory", Description = "The category of the violation.")]
        [JsonProperty(PropertyName = "violation_category", Required = Required.Default)]
        public EViolationCategory ViolationCategory;
        [Display(Name = "BusinessRuleUuid", Description = "The business rule UUID, specified in one of the business rules tables.")]
        [JsonProperty(PropertyName = "business_rule_uuid", Required = Required.Default)]
        public string BusinessRuleUuid;
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EBusinessRuleType
        {
        [System.ComponentModel.Description("STATIC")]
                    STATIC, 
            
            [System.ComponentModel.Description("DYNAMIC")]
                    DYNAMIC, 
            
            [System.ComponentModel.Description("SENSITIVE_ENTITY")]
                    SENSITIVE_ENTITY, 
            
            [System.ComponentModel.Description("WORDLIST")]
                    WORDLIST }
        /// <summary>
        /// Nullable, so null can stand for a rule type that was not given instead of falling back
        /// to STATIC. Required.Default lets Newtonsoft accept null or a missing key when reading.
        /// </summary>
        [Display(Name = "BusinessRuleType", Description = "Type of business rule.")]
        [JsonProperty(PropertyName = "business_rule_type", Required = Required.Default)]
        public EBusinessRuleType? BusinessRuleType;
        [Display(Name = "ContentClassifierName", Description = "the name of the content classifier (wordlist, Presidio, etc.) that is shown to the user in warnings.")]
        [JsonProperty(PropertyName = "content_classifier_name", Required = Required.Default)]
        public string ContentClassifierName;
        /// <summary>
        /// The class does not tie these three UUID strings to BusinessRuleType. Whichever ones are
        /// not filled stay null.
        /// </summary>
        [Display(Name = "PresidioClassifierUuid", Description = "the UUID of the presidio classifier. Only available for Presidio rules.")]
        [JsonProperty(PropertyName = "presidio_classifier_uuid", Required = Required.Default)]
        public string PresidioClassifierUuid;
        [Display(Name = "WordlistUuid", Description = "the UUID of the standard wordlist. Only available for standard wordlist rules.")]
        [JsonProperty(PropertyName = "wordlist_uuid", Required = Required.Default)]
        public string WordlistUuid;
        [Display(Name = "OrganizationWordlistUuid", Description = "the UUID of the custom wordlist. Only available for custom wordlist rules.")]
        [JsonProperty(PropertyName = "organization_wordlist_uuid", Required = Required.Default)]
        public string OrganizationWordlistUuid;
        /// <summary>
        /// bool? rather than bool, so null, true and false are three different states here. The
        /// triggered context uses plain bool for this flag and the next two.
        /// </summary>
        [Display(Name = "IsExternal", Description = "Whether the business rule is external")]
        [JsonProperty(PropertyName = "is_external", Required = Required.Default)]
        public bool? IsExternal;
        [Display(Name = "IsSmartClassifier", Description = "Whether the business rule makes use of machine learning")]
        [JsonProperty(PropertyName = "is_smart_classifier", Required = Required.Default)]
        public bool? IsSmartClassifier;
        [Display(Name = "IsCustom", Description = "Whether the business rule is made by the organization, or a default Melvimex business rule")]
        [JsonProperty(PropertyName = "is_custom", Required = Required.Default)]
        public bool? IsCustom;

        /// <summary>
        /// Schema version 1-1-3, which must match GetSchema. The instance is passed as it is, so
        /// serialization uses its JsonProperty names and enum converters.
        /// </summary>
        public virtual SelfDescribingJson GetJson() {
            var schema = "iglu:com.melvimex.platform/business_rule_violation_context/jsonschema/1-1-3";

            return new SelfDescribingJson(schema, this);
        }

        /// <summary>
        /// Yields 14 entries for this class, keyed by C# names such as ViolationLevel. Enum values
        /// stay boxed enums and unset nullable fields hold null, so a caller building JSON from
        /// this dictionary must handle both.
        /// </summary>
        public virtual Dictionary<string, dynamic> GetData() {
            var fields = GetType().GetFields();
            Dictionary<string, dynamic> extractedFields = new Dictionary<string, dynamic>();

            foreach (var field in fields) {
                extractedFields.Add(field.Name, field.GetValue(this));
            }

            return extractedFields;
        }

        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/business_rule_violation_context/jsonschema/1-1-3";
        }

    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Platform
{
    /// <summary>
    /// Has the same fields as BusinessRuleViolationContext plus IsViolationResolved and
    /// IsSuppressed, and its own copies of the nested enums. Here BusinessRuleType and every Is
    /// flag except IsSuppressed are non-nullable.
    /// </summary>
    public class BusinessRuleTriggeredContext : IContext
    {
        [Display(Name = "BusinessRuleId", Description = "The ID of the business rule that is triggered, e.g. `attachments:ssn`.")]
        [JsonProperty(PropertyName = "business_rule_id", Required = Required.Default)]
        public string BusinessRuleId;
        
        /// <summary>
        /// Same members in the same order as the violation context's level enum, so a numeric cast
        /// between the two gives the same name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EViolationLevel
        {
        [System.ComponentModel.Description("ERROR")]
                    ERROR, 
            
            [System.ComponentModel.Description("WARNING")]
                    WARNING, 
            
            [System.ComponentModel.Description("SUGGESTION")]
                    SUGGESTION, 
            
            [System.ComponentModel.Description("AUDIT")]
                    AUDIT }
        [Display(Name = "ViolationLevel", Description = "Determines how the violation is shown in the UI.")]
        [JsonProperty(PropertyName = "violation_level", Required = Required.Default)]
        public EViolationLevel ViolationLevel;
        [Display(Name = "IsBlocking", Description = "Whether or not the business rule violation will block message sending.")]
        [JsonProperty(PropertyName = "is_blocking", Required = Required.Default)]
        public bool IsBlocking;
        
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EViolationType
        {
        [System.ComponentModel.Description("ACCESS_RIGHTS")]
                    ACCESS_RIGHTS, 
            
            [System.ComponentModel.Description("BCC_RECIPIENTS")]
                    BCC_RECIPIENTS, 
            
            [System.ComponentModel.Description("FILES_TO_RECIPIENTS")]
                    FILES_TO_RECIPIENTS, 
            
            [System.ComponentModel.Description("FILES")]
                    FILES, 
            
            [System.ComponentModel.Description("TO_RECIPIENTS")]
                    TO_RECIPIENTS, 
            
            [System.ComponentModel.Description("UNSECURED_RECIPIENTS")]
                    UNSECURED_RECIPIENTS, 
            
            [System.ComponentModel.Description("WITH_TRANSPORT")]
                    WITH_TRANSPORT, 
            
            [System.ComponentModel.Description("TRUSTED_RECIPIENTS")]
                    TRUSTED_RECIPIENTS }
        [Display(Name = "ViolationType", Description = "Determines the possible ways to resolve the violation.")]
        [JsonProperty(PropertyName = "violation_type", Required = Required.Default)]
        public EViolationType ViolationType;
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EViolationCategory
        {
        [System.ComponentModel.Description("HUMAN_ERROR")]
                    HUMAN_ERROR, 
            
            [System.ComponentModel.Description("SECURITY_COMPLIANCE")]
                    SECURITY_COMPLIANCE }
        [Display(Name = "ViolationCategory", Description = "The category of the violation.")]
        [JsonProperty(PropertyName = "violation_category", Required = Required.Default)]
        public EViolationCategory ViolationCategory;
        [Display(Name = "BusinessRuleUuid", Description = "The business rule UUID, specified in one of the business rules tables.")]
        [JsonProperty(PropertyName = "business_rule_uuid", Required = Required.Default)]
        public string BusinessRuleUuid;
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EBusinessRuleType
        {
        [System.ComponentModel.Description("STATIC")]
                    STATIC, 
            
            [System.ComponentModel.Description("DYNAMIC")]
                    DYNAMIC, 
            
            [System.ComponentModel.Description("SENSITIVE_ENTITY")]
                    SENSITIVE_ENTITY, 
            
            [System.ComponentModel.Description("WORDLIST")]
                    WORDLIST }
        /// <summary>
        /// Non-nullable here, so an unset rule type reads STATIC (value 0), where the violation
        /// context would hold null.
        /// </summary>
        [Display(Name = "BusinessRuleType", Description = "Type of business rule.")]
        [JsonProperty(PropertyName = "business_rule_type", Required = Required.Default)]
        public EBusinessRuleType BusinessRuleType;
        [Display(Name = "ContentClassifierName", Description = "the name of the content classifier (wordlist, Presidio, etc.) that is shown to the user in warnings.")]
        [JsonProperty(PropertyName = "content_classifier_name", Required = Required.Default)]
        public string ContentClassifierName;
        [Display(Name = "PresidioClassifierUuid", Description = "the UUID of the presidio classifier. Only available for Presidio rules.")]
        [JsonProperty(PropertyName = "presidio_classifier_uuid", Required = Required.Default)]
        public string PresidioClassifierUuid;
        [Display(Name = "WordlistUuid", Description = "the UUID of the standard wordlist. Only available for standard wordlist rules.")]
        [JsonProperty(PropertyName = "wordlist_uuid", Required = Required.Default)]
        public string WordlistUuid;
        [Display(Name = "OrganizationWordlistUuid", Description = "the UUID of the custom wordlist. Only available for custom wordlist rules.")]
        [JsonProperty(PropertyName = "organization_wordlist_uuid", Required = Required.Default)]
        public string OrganizationWordlistUuid;
        /// <summary>
        /// IsExternal, IsSmartClassifier and IsCustom are plain bool in this context, so an unset
        /// flag means false, never null.
        /// </summary>
        [Display(Name = "IsExternal", Description = "Whether the business rule is external")]
        [JsonProperty(PropertyName = "is_external", Required = Required.Default)]
        public bool IsExternal;
        [Display(Name = "IsSmartClassifier", Description = "Whether the business rule makes use of machine learning")]
        [JsonProperty(PropertyName = "is_smart_classifier", Required = Required.Default)]
        public bool IsSmartClassifier;
        [Display(Name = "IsCustom", Description = "Whether the business rule is made by the organization, or a default Melvimex business rule")]
        [JsonProperty(PropertyName = "is_custom", Required = Required.Default)]
        public bool IsCustom;
        /// <summary>
        /// Defaults to false, so a context built without setting this flag reports the violation as
        /// not resolved.
        /// </summary>
        [Display(Name = "IsViolationResolved", Description = "Whether the violation produced by the business rule is resolved")]
        [JsonProperty(PropertyName = "is_violation_resolved", Required = Required.Default)]
        public bool IsViolationResolved;
        /// <summary>
        /// The only nullable flag in this class, so null stays separate from false.
        /// </summary>
        [Display(Name = "IsSuppressed", Description = "Whether the violation produced by the business rule is suppressed by another one")]
        [JsonProperty(PropertyName = "is_suppressed", Required = Required.Default)]
        public bool? IsSuppressed;

        /// <summary>
        /// Schema 1-0-2, versioned separately from the violation context's 1-1-3. GetSchema must
        /// return the same string.
        /// </summary>
        public virtual SelfDescribingJson GetJson() {
            var schema = "iglu:com.melvimex.platform/business_rule_triggered_context/jsonschema/1-0-2";

            return new SelfDescribingJson(schema, this);
        }

        /// <summary>
        /// Yields 16 entries: the 14 fields shared with the violation context plus
        /// IsViolationResolved and IsSuppressed.
        /// </summary>
        public virtual Dictionary<string, dynamic> GetData() {
            var fields = GetType().GetFields();
            Dictionary<string, dynamic> extractedFields = new Dictionary<string, dynamic>();

            foreach (var field in fields) {
                extractedFields.Add(field.Name, field.GetValue(this));
            }

            return extractedFields;
        }

        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/business_rule_triggered_context/jsonschema/1-0-2";
        }

    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Platform {
    /// <summary>
    /// Event body whose only field is an enum with a single member, so even an unset EventType
    /// serializes as SCIM_REQUEST.
    /// </summary>
    public class ApiKeyUsed {
		
		/// <summary>
		/// The converter writes SCIM_REQUEST as text, not 0.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
        public enum EEventType
        {
		[System.ComponentModel.Description("SCIM_REQUEST")]
                    SCIM_REQUEST }
        [Display(Name = "EventType", Description = "The event type.")]
        [JsonProperty(PropertyName = "event_type", Required = Required.Default)]
        public EEventType EventType;

		public virtual string GetSchema()
        {
					return "iglu:com.melvimex.platform/api_key_used/jsonschema/1-0-0";
        }
    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Platform {
    /// <summary>
    /// Event body for a submitted message. MessageIndex and MessageId are int?, so either one can
    /// be null when it does not apply. The class does not link which one is set to MessageType.
    /// </summary>
    public class AmsMessageSubmitted {
		[JsonConverter(typeof(StringEnumConverter))]
        public enum EMessageType
        {
		[System.ComponentModel.Description("NEW_CONVERSATION")]
                    NEW_CONVERSATION, 
            
            [System.ComponentModel.Description("EXISTING_CONVERSATION")]
                    EXISTING_CONVERSATION }
        /// <summary>
        /// Plain strings with no default, so an unset value stays null.
        /// </summary>
        [Display(Name = "SenderUuid", Description = "The account UUID of the sender.")]
        [JsonProperty(PropertyName = "sender_uuid", Required = Required.Default)]
        public string SenderUuid;
        [Display(Name = "ConversationUuid", Description = "The conversation UUID.")]
        [JsonProperty(PropertyName = "conversation_uuid", Required = Required.Default)]
        public string ConversationUuid;
        /// <summary>
        /// Non-nullable, so an unset MessageType reads NEW_CONVERSATION.
        /// </summary>
        [Display(Name = "MessageType", Description = "Whether the message creates a new conversation or is added to an existing conversation.")]
        [JsonProperty(PropertyName = "message_type", Required = Required.Default)]
        public EMessageType MessageType;
        [Display(Name = "MessageIndex", Description = "The message index within the conversation. Only available for messages starting a new conversation.")]
        [JsonProperty(PropertyName = "message_index", Required = Required.Default)]
        public int? MessageIndex;
        [Display(Name = "MessageId", Description = "The database identifier of the message. Only available for messages in an existing conversation..")]
        [JsonProperty(PropertyName = "message_id", Required = Required.Default)]
        public int? MessageId;
        [Display(Name = "DraftValidationTrackingId", Description = "The correlation uuid to match to a message sent event.")]
        [JsonProperty(PropertyName = "draft_validation_tracking_id", Required = Required.Default)]
        public string DraftValidationTrackingId;

		/// <summary>
		/// Schema 1-0-1. This event body has no GetJson, so this URI is its only link to a schema.
		/// </summary>
		public virtual string GetSchema()
        {
					return "iglu:com.melvimex.platform/ams_message_submitted/jsonschema/1-0-1";
        }
    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Platform {
    /// <summary>
    /// Context with one string field. GetData yields a single entry keyed Id, and GetJson and
    /// GetSchema both use schema 1-0-0.
    /// </summary>
    public class AmsMessageMetadataContext : IContext
    {

        [Display(Name = "Id", Description = "The unique ID used to correlate an ams_message_submitted event with its corresponding melvimex_message_sent event.")]
        [JsonProperty(PropertyName = "id", Required = Required.Default)]
        public string Id;

        /// <summary>
        /// Same wrapping as the other contexts: the instance and its hard-coded URI go into a
        /// SelfDescribingJson.
        /// </summary>
        public virtual SelfDescribingJson GetJson() {
            var schema = "iglu:com.melvimex.platform/ams_message_metadata_context/jsonschema/1-0-0";

            return new SelfDescribingJson(schema, this);
        }

        public virtual Dictionary<string, dynamic> GetData() {
            var fields = GetType().GetFields();
            Dictionary<string, dynamic> extractedFields = new Dictionary<string, dynamic>();

            foreach (var field in fields) {
                extractedFields.Add(field.Name, field.GetValue(this));
            }

            return extractedFields;
        }

        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/ams_message_metadata_context/jsonschema/1-0-0";
        }

    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Platform {
    /// <summary>
    /// Holds the contexts that go with an API key used event: one organization context and one
    /// client context, each under its snake_case key. Either one may be null, since
    /// Required.Default does not demand it.
    /// </summary>
    public class ContextApiKeyUsed {
		
		/// <summary>
		/// The C# field name ends in Platform but the JSON key does not, so a lookup by reflection
		/// and a lookup by JSON key use different names.
		/// </summary>
		[Display(Name = "OrganizationContext")]
		[JsonProperty(PropertyName = "organization_context", Required = Required.Default)]
		public OrganizationContext OrganizationContextPlatform;

		
		[Display(Name = "MelvimexClientContext")]
		[JsonProperty(PropertyName = "melvimex_client_context", Required = Required.Default)]
		public MelvimexClientContext MelvimexClientContextPlatform;
	}
}

namespace Melvimex.Analytics.Models.Com.Melvimex.Platform {
    /// <summary>
    /// Holds the contexts that go with an AMS message submitted event. List fields take any number
    /// of contexts of one type, such as several BusinessRuleViolationContext entries for a message
    /// that breaks several rules. The other fields hold at most one context, and any field left
    /// unset stays null.
    /// </summary>
    public class ContextAmsMessageSubmitted {
		
		[Display(Name = "ContentClassificationContext")]
		[JsonProperty(PropertyName = "content_classification_context", Required = Required.Default)]
		public ContentClassificationContext ContentClassificationContextPlatform;

		
		/// <summary>
		/// Elements are the violation contexts defined above, and each can build its own
		/// SelfDescribingJson through GetJson.
		/// </summary>
		[Display(Name = "BusinessRuleViolationContext")]
		[JsonProperty(PropertyName = "business_rule_violation_context", Required = Required.Default)]
		public List<BusinessRuleViolationContext> BusinessRuleViolationContextPlatform;

		
		/// <summary>
		/// Separate list for triggered rules, using the triggered context type defined above, which
		/// has its own enums and non-nullable flags.
		/// </summary>
		[Display(Name = "BusinessRuleTriggeredContext")]
		[JsonProperty(PropertyName = "business_rule_triggered_context", Required = Required.Default)]
		public List<BusinessRuleTriggeredContext> BusinessRuleTriggeredContextPlatform;

		
		/// <summary>
		/// Unlike the other fields here, this name has no Platform suffix. Its JSON key is
		/// delegation_context.
		/// </summary>
		[Display(Name = "DelegationContext")]
		[JsonProperty(PropertyName = "delegation_context", Required = Required.Default)]
		public DelegationContext DelegationContext;

		
		[Display(Name = "DynamicBusinessRuleEnabledContext")]
		[JsonProperty(PropertyName = "dynamic_business_rule_enabled_context", Required = Required.Default)]
		public List<DynamicBusinessRuleEnabledContext> DynamicBusinessRuleEnabledContextPlatform;

		
		[Display(Name = "LanguageDetectionContext")]
		[JsonProperty(PropertyName = "language_detection_context", Required = Required.Default)]
		public LanguageDetectionContext LanguageDetectionContextPlatform;

		
		[Display(Name = "MachineLearningContentClassificationContext")]
		[JsonProperty(PropertyName = "machine_learning_content_classification_context", Required = Required.Default)]
		public List<MachineLearningContentClassificationContext> MachineLearningContentClassificationContextPlatform;

		
		/// <summary>
		/// Same JSON key, organization_context, as in ContextApiKeyUsed, so both holders write this
		/// context under one name.
		/// </summary>
		[Display(Name = "OrganizationContext")]
		[JsonProperty(PropertyName = "organization_context", Required = Required.Default)]
		public OrganizationContext OrganizationContextPlatform;

		
		[Display(Name = "WordListRuleEnabledContext")]
		[JsonProperty(PropertyName = "word_list_rule_enabled_context", Required = Required.Default)]
		public List<WordListRuleEnabledContext> WordListRuleEnabledContextPlatform;

		
		[Display(Name = "MelvimexClientContext")]
		[JsonProperty(PropertyName = "melvimex_client_context", Required = Required.Default)]
		public MelvimexClientContext MelvimexClientContextPlatform;

		
		/// <summary>
		/// The metadata context defined above, which carries the correlation Id.
		/// </summary>
		[Display(Name = "AmsMessageMetadataContext")]
		[JsonProperty(PropertyName = "ams_message_metadata_context", Required = Required.Default)]
		public AmsMessageMetadataContext AmsMessageMetadataContextPlatform;
	}
}
