/*
 * Defines Snowplow custom-context payloads for the platform's analytics events. Each context class
 * implements IContext and exposes public fields that carry JsonProperty snake_case names and
 * Display metadata. GetJson pairs the object with the fixed Iglu URI from GetSchema in a
 * SelfDescribingJson, so callers fill the fields first and call GetJson afterwards. GetData
 * instead walks the public fields by reflection and keys them by C# field name. The item classes
 * have no GetJson or GetData; where they are list elements of a context, they serialize inline as
 * plain nested objects. Enum fields use StringEnumConverter, so the JSON carries member names
 * rather than numbers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Snowplow.Tracker.Models;
using Snowplow.Tracker.Models.Contexts;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
namespace Melvimex.Analytics.Models.Com.Melvimex.Platform
{
   	/// <summary>
   	/// Describes one enabled word-list business rule: which list it uses, how a violation is shown,
   	/// and whether the violation blocks sending. The id, name and UUID fields are plain strings
   	/// with no format check, so any value, including null, is passed through to the payload
   	/// unchanged.
   	/// </summary>
   	public class WordListRuleEnabledContext : IContext
    {
        [Display(
            Name        = "WordListBusinessRuleId",
            Description = "The ID of the word list, e.g. " +
            "`wordlist:medical:external`." + ""
        )]
        [JsonProperty(
            PropertyName   = "word_list_business_rule_id"
        )] public String WordListBusinessRuleId;
        [Display(
            Name        = "WordListName",
            Description = "The name of the word list." + ""
        )]
        [JsonProperty(
            PropertyName   = "word_list_name"
        )] public String WordListName;
        /// <summary>
        /// The eight members are all combinations of the optional EXTERNAL, CORRESPONDENCE and ML
        /// markers around WORD_LIST_RULE. StringEnumConverter writes the member name, so renaming a
        /// member changes the emitted value; the Description texts are not read by that converter.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum EWordListRuleType
        { 
        [Description("WORD_LIST_RULE")]
        WORD_LIST_RULE,
        [Description("EXTERNAL_WORD_LIST_RULE")]
        EXTERNAL_WORD_LIST_RULE,
        [Description("CORRESPONDENCE_WORD_LIST_RULE")]
        CORRESPONDENCE_WORD_LIST_RULE,
        [Description("EXTERNAL_CORRESPONDENCE_WORD_LIST_RULE")]
        EXTERNAL_CORRESPONDENCE_WORD_LIST_RULE,
        [Description("ML_WORD_LIST_RULE")]
        ML_WORD_LIST_RULE,
        [Description("EXTERNAL_ML_WORD_LIST_RULE")]
        EXTERNAL_ML_WORD_LIST_RULE,
        [Description("CORRESPONDENCE_ML_WORD_LIST_RULE")]
        CORRESPONDENCE_ML_WORD_LIST_RULE,
        [Description("EXTERNAL_CORRESPONDENCE_ML_WORD_LIST_RULE")]
        EXTERNAL_CORRESPONDENCE_ML_WORD_LIST_RULE,
    	}
	    /// <summary>
	    /// Non-nullable, so an instance whose type was never set still holds the default 0, which
	    /// is WORD_LIST_RULE, and serializes as "word_list_rule_type": "WORD_LIST_RULE".
	    /// </summary>
	    [JsonProperty(
	        PropertyName   = "word_list_rule_type"
	    )]
	    [Display(
            Name        = "WordListRuleType",
            Description = "The type of word list." + ""
	    )]
	    public EWordListRuleType WordListRuleType;
        /// <summary>
        /// Nested in this class, so it is a different type from
        /// DynamicBusinessRuleEnabledContext.EViolationLevel even though the members match; moving
        /// a value between them needs a cast or a by-name conversion. When unset, the field
        /// defaults to ERROR.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum EViolationLevel
        { 
        [Description("ERROR")]
        ERROR,
        [Description("WARNING")]
        WARNING,
        [Description("SUGGESTION")]
        SUGGESTION,
        [Description("AUDIT")]
        AUDIT,
    	}
        [Display(
            Name        = "ViolationLevel",
            Description = "Determines how the violation is " +
            "shown in the user interface." + ""
        )]
        [JsonProperty(
            PropertyName   = "violation_level"
        )] public EViolationLevel ViolationLevel;
        /// <summary>
        /// Plain Boolean, false by default, and independent of ViolationLevel; nothing here stops
        /// ERROR with false or AUDIT with true.
        /// </summary>
        [Display(
            Name        = "IsBlocking",
            Description = "Whether or not the word list rule violation will " +
            "block message sending." + ""
        )]
        [JsonProperty(
            PropertyName   = "is_blocking"
        )] public Boolean IsBlocking;
        /// <summary>
        /// When the field is unset it defaults to the first member, SECURITY_COMPLIANCE, so an
        /// unset category cannot be told apart from a real one.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum EViolationCategory
        { 
        [Description("SECURITY_COMPLIANCE")]
        SECURITY_COMPLIANCE,
        [Description("HUMAN_ERROR")]
        HUMAN_ERROR,
    	}
	    [JsonProperty(
	        PropertyName   = "violation_category"
	    )]
	    [Display(
            Name        = "ViolationCategory",
            Description = "Determines the violation category." + ""
	    )]
	    public EViolationCategory ViolationCategory;
        /// <summary>
        /// Nullable, so it has three states; an unknown value stays null and Newtonsoft writes it
        /// as null by default instead of turning it into false.
        /// </summary>
        [Display(
            Name        = "IsCustomWordList",
            Description = "Whether or not the word list linked to this "+
            "business rule is made by the organization." + ""
        )]
        [JsonProperty(
            PropertyName   = "is_custom_word_list"
        )] public Boolean? IsCustomWordList;
        [JsonProperty(
            PropertyName   = "word_list_uuid"
        )]
        [Display(
            Name        = "WordListUuid",
            Description = "The word list UUID, " +
            "either specified in word_lists or " +
            "organization_word_lists"
        )] public String WordListUuid;
        [JsonProperty(
            PropertyName   = "business_rule_uuid"
        )]
        [Display(
            Name        = "BusinessRuleUuid",
            Description = "The business rule UUID, " +
            "either specified in organization_profile_wordlist_rules or " +
            "organization_profile_custom_wordlist_rules."
        )] public String BusinessRuleUuid;
        /// <summary>
        /// The JsonProperty names, such as word_list_business_rule_id, become the data keys once
        /// Newtonsoft serializes the wrapped object. Because GetSchema is virtual, a subclass that
        /// overrides it also changes the schema used here.
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        /// <summary>
        /// The keys are C# field names, for example "WordListBusinessRuleId" and not
        /// "word_list_business_rule_id". Nested enum declarations are types rather than fields, so
        /// they are skipped. Enum values stay as enum objects and nulls stay as null entries. Extra
        /// public fields in a subclass are included, because GetType returns the runtime type.
        /// </summary>
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        /// <summary>
        /// Iglu URIs take the form vendor/name/format/version, with a SchemaVer
        /// model-revision-addition version. Adding or renaming a serialized field here has to match
        /// the schema registered under the version in this string.
        /// </summary>
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/word_list_rule_enabled_context/jsonschema/1-0-4";
        }
    }
	
   	/// <summary>
   	/// Records the mail flow an email took and, for gateway flows, whether it was explicitly
   	/// secured and by whom. It follows the same GetJson, GetData and GetSchema pattern as the other
   	/// contexts, with schema version 1-0-1.
   	/// </summary>
   	public class SmtpMailFlowContext : IContext
    {
        [JsonConverter(typeof(StringEnumConverter))]public enum EMailFlow
        { 
        [Description("ASSISTED_MAIL_SUBMISSION")]
        ASSISTED_MAIL_SUBMISSION,
        [Description("ENCRYPTION_GATEWAY")]
        ENCRYPTION_GATEWAY,
        [Description("DLP_GATEWAY")]
        DLP_GATEWAY,
        [Description("PROOF_OF_VALUE")]
        PROOF_OF_VALUE,
    	}
	    /// <summary>
	    /// Non-nullable, so an unset flow serializes as ASSISTED_MAIL_SUBMISSION.
	    /// </summary>
	    [JsonProperty(
	        PropertyName   = "mail_flow"
	    )]
	    [Display(
            Name        = "MailFlow",
            Description = "The path the email took through the Melvimex platform." + ""
	    )]
	    public EMailFlow MailFlow;
        [Display(
            Name        = "IsExplicitlySecured",
            Description = "For Gateway solutions: whether the email was explicitly " +
            "secured by the sender or organization, e.g. based on a keyword or own classification." + ""
        )]
        [JsonProperty(
            PropertyName   = "is_explicitly_secured"
        )] public Boolean IsExplicitlySecured;
        /// <summary>
        /// The two SDR_ members cover the secure direct reply case named in the ExplicitlySecuredBy
        /// display text, split by whether it was detected through a header or through a domain.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum EExplicitlySecuredBy
        { 
        [Description("SENDER")]
        SENDER,
        [Description("ORGANIZATION")]
        ORGANIZATION,
        [Description("SDR_VIA_HEADER")]
        SDR_VIA_HEADER,
        [Description("SDR_VIA_DOMAIN")]
        SDR_VIA_DOMAIN,
    	}
	    /// <summary>
	    /// Nullable, and not kept consistent with IsExplicitlySecured: it can be null while that
	    /// flag is true, or set while the flag is false.
	    /// </summary>
	    [JsonProperty(
	        PropertyName   = "explicitly_secured_by"
	    )]
	    [Display(
            Name        = "ExplicitlySecuredBy",
            Description = "For Gateway solutions: was the email explicitly secured by the sender, " +
            "organization or secure direct reply" + ""
	    )]
	    public EExplicitlySecuredBy? ExplicitlySecuredBy;
        /// <summary>
        /// Wraps this object with the smtp_mail_flow_context URI; the enum fields come out as
        /// member names such as "DLP_GATEWAY".
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        /// <summary>
        /// Reflects over public fields as in the other contexts, so the keys are C# names like
        /// "MailFlow" and the values are raw enum or bool objects.
        /// </summary>
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/smtp_mail_flow_context/jsonschema/1-0-1";
        }
    }
	
   	/// <summary>
   	/// Describes one recipient of a message. Only the domain of the address is stored, together
   	/// with the recipient type, the access right and the account link.
   	/// </summary>
   	public class RecipientContext : IContext
    {
        [Display(
            Name        = "EmailDomainName",
            Description = "The domain of the recipient's email address." + ""
        )]
        [JsonProperty(
            PropertyName   = "email_domain_name"
        )] public String EmailDomainName;
        [JsonConverter(typeof(StringEnumConverter))]public enum ERecipientType
        { 
        [Description("TO")]
        TO,
        [Description("CC")]
        CC,
        [Description("BCC")]
        BCC,
    	}
	    /// <summary>
	    /// Null when the type is unknown. The display text shows `to`, `cc` and `bcc`, but the
	    /// converter writes the upper-case member names, for example "CC".
	    /// </summary>
	    [JsonProperty(
	        PropertyName   = "recipient_type"
	    )]
	    [Display(
            Name        = "RecipientType",
            Description = "The recipient type such as `to`, `cc` or `bcc`." + ""
	    )]
	    public ERecipientType? RecipientType;
        [JsonConverter(typeof(StringEnumConverter))]public enum EAccessRightType
        { 
        [Description("EMAIL")]
        EMAIL,
        [Description("GENERATED_CODE")]
        GENERATED_CODE,
        [Description("ORGANIZATION_ACCESS_CODE")]
        ORGANIZATION_ACCESS_CODE,
        [Description("PASSWORD")]
        PASSWORD,
        [Description("SMS")]
        SMS,
        [Description("MELVIMEX")]
        MELVIMEX,
    	}
	    /// <summary>
	    /// Nullable, so a recipient with no access right serializes as null rather than as EMAIL,
	    /// which would be the default of a non-nullable field.
	    /// </summary>
	    [JsonProperty(
	        PropertyName   = "access_right_type"
	    )]
	    [Display(
            Name        = "AccessRightType",
            Description = "The access right set up for the recipient." + ""
	    )]
	    public EAccessRightType? AccessRightType;
        /// <summary>
        /// Free string; nothing in this class ties it to AccessRightType, so the two can be set
        /// independently.
        /// </summary>
        [JsonProperty(
            PropertyName   = "access_right_uuid"
        )]
        [Display(
            Name        = "AccessRightUuid",
            Description = "The access right UUID." + ""
        )] public String AccessRightUuid;
        [JsonProperty(
            PropertyName   = "account_uuid"
        )]
        [Display(
            Name        = "AccountUuid",
            Description = "The Melvimex account UUID of the recipient." + ""
        )] public String AccountUuid;
        /// <summary>
        /// Nullable, so null means the guest status is unknown, as distinct from false.
        /// </summary>
        [Display(
            Name        = "IsGuest",
            Description = "Whether this recipient is a guest user" + ""
        )]
        [JsonProperty(
            PropertyName   = "is_guest"
        )] public Boolean? IsGuest;
        /// <summary>
        /// Wraps this object with the recipient_context URI at version 1-0-3.
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        /// <summary>
        /// Reflects over the public fields of the runtime type; the nullable fields appear as null
        /// values when unset.
        /// </summary>
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/recipient_context/jsonschema/1-0-3";
        }
    }
	
   	/// <summary>
   	/// Carries only the numeric organization id. An unset field serializes as 0, which cannot be
   	/// told apart from a real id of 0.
   	/// </summary>
   	public class OrganizationContext : IContext
    {
        [JsonProperty(
            PropertyName   = "organization_id"
        )]
        [Display(
            Name        = "OrganizationId",
            Description = "The organization id." + ""
        )] public Int32 OrganizationId;
        /// <summary>
        /// Wraps this object with the organization_context URI at version 1-0-0.
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/organization_context/jsonschema/1-0-0";
        }
    }
	
   	/// <summary>
   	/// Element type of MachineLearningContentClassificationContext.ClassificationProbabilities. It
   	/// has no IContext members, so it serializes inline as {"probability": x}; the parent's GetJson
   	/// does not use this class's GetSchema.
   	/// </summary>
   	public class Classificationprobabilitiesitem
    {
        [Display(
            Name        = "Probability",
            Description = "The probability assigned to this " +
            "classification option for this message by the model." + ""
        )]
        [JsonProperty(
            PropertyName   = "probability"
        )] public Double Probability;
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/ClassificationProbabilitiesItem/jsonschema/1-0-2";
        }
    }
	
   	/// <summary>
   	/// Reports one model's content classification: which model ran, its configuration, whether the
   	/// result may reach the user, the per-option probabilities, and the word lists triggered
   	/// without ML sensitivity.
   	/// </summary>
   	public class MachineLearningContentClassificationContext : IContext
    {
        [Display(
            Name        = "ModelId",
            Description = "The identifier of the model that made the classification." + ""
        )]
        [JsonProperty(
            PropertyName   = "model_id"
        )] public String ModelId;
        /// <summary>
        /// Typed Object, so Newtonsoft serializes whatever runtime value is assigned: a dictionary
        /// becomes a JSON object and a string becomes a JSON string. ModelConfigRepr is set
        /// separately, and nothing keeps the two in sync.
        /// </summary>
        [JsonProperty(
            PropertyName   = "model_config"
        )]
        [Display(
            Name        = "ModelConfig",
            Description = "A dictionary for parameters of the model that made " +
            "the classification (e.g. model ID and threshold)." + ""
        )] public Object ModelConfig;
        [Display(
            Name        = "ModelConfigRepr",
            Description = "A string representation of the model config." + ""
        )]
        [JsonProperty(
            PropertyName   = "model_config_repr"
        )] public String ModelConfigRepr;
        /// <summary>
        /// Only one member exists, so the default value and every valid value are both
        /// NAIVE_BAYES_BINARY_SENSITIVITY.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum EModelType
        { 
        [Description("NAIVE_BAYES_BINARY_SENSITIVITY")]
        NAIVE_BAYES_BINARY_SENSITIVITY,
    	}
        [Display(
            Name        = "ModelType",
            Description = "The type of model. Establishes what `classification_options` and " +
            "`probability_inputs` can be expected." + ""
        )]
        [JsonProperty(
            PropertyName   = "model_type"
        )] public EModelType ModelType;
        [Display(
            Name        = "IsUserFacing",
            Description = "Whether the classification from this model is " +
            "potentially shown to the user." + ""
        )]
        [JsonProperty(
            PropertyName   = "is_user_facing"
        )] public Boolean IsUserFacing;
        /// <summary>
        /// Null unless assigned; a null list serializes as null, while an empty list serializes as
        /// [].
        /// </summary>
        [Display(
            Name        = "ClassificationProbabilities",
            Description = "An array containing " +
            "the probability assigned to each possible classification by the model." + ""
        )]
        [JsonProperty(
            PropertyName   = "classification_probabilities"
        )] public List<Classificationprobabilitiesitem> ClassificationProbabilities;
        /// <summary>
        /// Free-form like ModelConfig, and serialized according to its runtime type.
        /// </summary>
        [JsonProperty(
            PropertyName   = "additional_info"
        )]
        [Display(
            Name        = "AdditionalInfo",
            Description = "A (free-form) dictionary for parameters that " +
            "were used to construct the classification and should be recorded." + ""
        )] public Object AdditionalInfo;
        /// <summary>
        /// Holds word-list identifiers as plain strings. As with the other lists, it is null unless
        /// assigned.
        /// </summary>
        [Display(
            Name        = "BasicWordlistRulesTriggered",
            Description = "An array of wordlists triggered, without considering ML " +
            "sensitivity. Only shows wordlists for which a rule is enabled." + ""
        )]
        [JsonProperty(
            PropertyName   = "basic_wordlist_rules_triggered"
        )] public List<String> BasicWordlistRulesTriggered;
        /// <summary>
        /// Wraps this object with the machine_learning_content_classification_context URI at
        /// version 1-0-2.
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        /// <summary>
        /// Lists and Object fields go into the dictionary as the same references, not as JSON, so
        /// callers see the live objects.
        /// </summary>
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/machine_learning_content_classification_context/jsonschema/1-0-2";
        }
    }
	
   	/// <summary>
   	/// Element of Languagesitem.Probabilities and Bodylanguagesitem.Probabilities; it pairs a
   	/// language label with a score.
   	/// </summary>
   	public class Probabilitiesitem
    {
        [JsonProperty(
            PropertyName   = "language"
        )]
        [Display(
            Name        = "Language",
            Description = "The language" + ""
        )] public String Language;
        /// <summary>
        /// Nullable, and the 0.0 to 1.0 range in the display text is not checked here. Nothing ties
        /// a null score to HasProbability being false.
        /// </summary>
        [Display(
            Name        = "Probability",
            Description = "Its probability score between 0.0 and 1.0" + ""
        )]
        [JsonProperty(
            PropertyName   = "probability"
        )] public Double? Probability;
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/ProbabilitiesItem/jsonschema/1-0-1";
        }
    }
	
   	/// <summary>
   	/// The result of one detection service, used as an element of
   	/// LanguageDetectionContext.Languages.
   	/// </summary>
   	public class Languagesitem
    {
        [JsonProperty(
            PropertyName   = "service"
        )]
        [Display(
            Name        = "Service",
            Description = "Which language detection service was used" + ""
        )] public String Service;
        [JsonProperty(
            PropertyName   = "has_probability"
        )]
        [Display(
            Name        = "HasProbability",
            Description = "Wether the service supports confidence values in its reporting" + ""
        )] public Boolean HasProbability;
        [JsonProperty(
            PropertyName   = "probabilities"
        )]
        [Display(
            Name        = "Probabilities",
            Description = "Each language and its associated probability" + ""
        )] public List<Probabilitiesitem> Probabilities;
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/LanguagesItem/jsonschema/1-0-1";
        }
    }
	
   	/// <summary>
   	/// Reports language detection for either the body or one attachment, with the results of each
   	/// service listed in Languages.
   	/// </summary>
   	public class LanguageDetectionContext : IContext
    {
        /// <summary>
        /// Unlike most enums in this file, the member names are lower-case, so the JSON values are
        /// "body" and "attachment". An unset Location defaults to body.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum ELocation
        { 
        [Description("body")]
        body,
        [Description("attachment")]
        attachment,
    	}
	    [JsonProperty(
	        PropertyName   = "location"
	    )]
	    [Display(
            Name        = "Location",
            Description = "Which content type the language is detected in." + ""
	    )]
	    public ELocation Location;
        /// <summary>
        /// Plain string; nothing here requires it when Location is attachment or clears it when
        /// Location is body.
        /// </summary>
        [JsonProperty(
            PropertyName   = "fileslot"
        )]
        [Display(
            Name        = "Fileslot",
            Description = "UUID of the attachment to " +
            "which the language detection result refers." + ""
        )] public String Fileslot;
        [Display(
            Name        = "Languages",
            Description = "The language detection results for a message body." + ""
        )]
        [JsonProperty(
            PropertyName   = "languages"
        )] public List<Languagesitem> Languages;
        /// <summary>
        /// Wraps this object with the language_detection_context URI at version 1-0-1.
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/language_detection_context/jsonschema/1-0-1";
        }
    }
	
   	/// <summary>
   	/// Has the same fields as Languagesitem but its own BodyLanguagesItem schema at 1-0-0. As a
   	/// separate type, it cannot be added to a List&lt;Languagesitem&gt;.
   	/// </summary>
   	public class Bodylanguagesitem
    {
        [JsonProperty(
            PropertyName   = "service"
        )]
        [Display(
            Name        = "Service",
            Description = "Which language detection service was used" + ""
        )] public String Service;
        [JsonProperty(
            PropertyName   = "has_probability"
        )]
        [Display(
            Name        = "HasProbability",
            Description = "Wether the service supports confidence values in its reporting" + ""
        )] public Boolean HasProbability;
        [Display(
            Name        = "Probabilities",
            Description = "Each language and its associated probability" + ""
        )]
        [JsonProperty(
            PropertyName   = "probabilities"
        )] public List<Probabilitiesitem> Probabilities;
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/BodyLanguagesItem/jsonschema/1-0-0";
        }
    }
	
   	/// <summary>
   	/// Describes one enabled non-word-list business rule, with the same violation level, blocking
   	/// and category settings as WordListRuleEnabledContext.
   	/// </summary>
   	public class DynamicBusinessRuleEnabledContext : IContext
    {
        [Display(
            Name        = "BusinessRuleId",
            Description = "The ID of the business rule, e.g. `attachments:ssn`." + ""
        )]
        [JsonProperty(
            PropertyName   = "business_rule_id"
        )] public String BusinessRuleId;
        /// <summary>
        /// Plain string rather than an enum, so any value is accepted; the 1:1 match with
        /// BusinessRuleId stated in the display text is not enforced.
        /// </summary>
        [JsonProperty(
            PropertyName   = "business_rule_type"
        )]
        [Display(
            Name        = "BusinessRuleType",
            Description = "The type of the business rule, it's a 1:1 map to the business_rule_id, e.g. `ATTACHMENTS_BURGERSERVICENUMMER`." + ""
        )] public String BusinessRuleType;
        /// <summary>
        /// A separate type from WordListRuleEnabledContext.EViolationLevel despite having identical
        /// members; an unset field defaults to ERROR.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum EViolationLevel
        { 
        [Description("ERROR")]
        ERROR,
        [Description("WARNING")]
        WARNING,
        [Description("SUGGESTION")]
        SUGGESTION,
        [Description("AUDIT")]
        AUDIT,
    	}
        [Display(
            Name        = "ViolationLevel",
            Description = "Determines how the violation is shown in the UI." + ""
        )]
        [JsonProperty(
            PropertyName   = "violation_level"
        )] public EViolationLevel ViolationLevel;
        [Display(
            Name        = "IsBlocking",
            Description = "Whether or not the business rule violation will block message sending." + ""
        )]
        [JsonProperty(
            PropertyName   = "is_blocking"
        )] public Boolean IsBlocking;
        /// <summary>
        /// Also a separate type from the word-list version; an unset field defaults to
        /// SECURITY_COMPLIANCE.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum EViolationCategory
        { 
        [Description("SECURITY_COMPLIANCE")]
        SECURITY_COMPLIANCE,
        [Description("HUMAN_ERROR")]
        HUMAN_ERROR,
    	}
	    [JsonProperty(
	        PropertyName   = "violation_category"
	    )]
	    [Display(
            Name        = "ViolationCategory",
            Description = "Determines the violation category" + ""
	    )]
	    public EViolationCategory ViolationCategory;
        [JsonProperty(
            PropertyName   = "business_rule_uuid"
        )]
        [Display(
            Name        = "BusinessRuleUuid",
            Description = "The business rule UUID, specified in organization_profile_business_rules." + ""
        )] public String BusinessRuleUuid;
        /// <summary>
        /// Wraps this object with the dynamic_business_rule_enabled_context URI at version 1-0-2.
        /// </summary>
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/dynamic_business_rule_enabled_context/jsonschema/1-0-2";
        }
    }
	
   	/// <summary>
   	/// One entry of ContentClassificationContext.Classifications, made up of where the content was
   	/// found, the kind of check, and an identifier.
   	/// </summary>
   	public class Classificationsitem
    {
        /// <summary>
        /// Distinct from LanguageDetectionContext.ELocation, with upper-case names; an unset
        /// Location defaults to SUBJECT.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum ELocation
        { 
        [Description("SUBJECT")]
        SUBJECT,
        [Description("MESSAGE")]
        MESSAGE,
        [Description("SUBJECT_AND_BODY")]
        SUBJECT_AND_BODY,
        [Description("ATTACHMENT")]
        ATTACHMENT,
    	}
	    [JsonProperty(
	        PropertyName   = "location"
	    )]
	    [Display(
            Name        = "Location",
            Description = "The location on which the classification happens " +
            "(e.g. subject, body, attachment)." + ""
	    )]
	    public ELocation Location;
        /// <summary>
        /// An unset Category defaults to FILE_CONTENT_EXTRACTION.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]public enum ECategory
        { 
        [Description("FILE_CONTENT_EXTRACTION")]
        FILE_CONTENT_EXTRACTION,
        [Description("FILE_EXTENSION")]
        FILE_EXTENSION,
        [Description("FILE_SIZE")]
        FILE_SIZE,
        [Description("MACHINE_LEARNING")]
        MACHINE_LEARNING,
        [Description("SENSITIVE_ID")]
        SENSITIVE_ID,
        [Description("SENSITIVE_WORD_LIST")]
        SENSITIVE_WORD_LIST,
        [Description("VIRUS_SCAN")]
        VIRUS_SCAN,
    	}
	    [JsonProperty(
	        PropertyName   = "category"
	    )]
	    [Display(
            Name        = "Category",
            Description = "The category of the classification (e.g. sensitive content " +
            "has been identified from a wordlist)." + ""
	    )]
	    public ECategory Category;
        [Display(
            Name        = "Identifier",
            Description = "An identifier representing the classification, " +
            "for instance a wordlist name." + ""
        )]
        [JsonProperty(
            PropertyName   = "identifier"
        )] public String Identifier;
        /// <summary>
        /// Meaningful for word-list classifications, but nothing here requires it for
        /// SENSITIVE_WORD_LIST or clears it for the other categories.
        /// </summary>
        [Display(
            Name        = "WordListUuid",
            Description = "The word list UUID, " +
            "either specified in word_lists or organization_word_lists." + ""
        )]
        [JsonProperty(
            PropertyName   = "word_list_uuid"
        )] public String WordListUuid;
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/ClassificationsItem/jsonschema/1-0-2";
        }
    }
	
   	/// <summary>
   	/// Wraps a list of Classificationsitem under the content_classification_context schema. A null
   	/// list serializes as null and an empty list as [].
   	/// </summary>
   	public class ContentClassificationContext : IContext
    {
        [Display(
            Name        = "Classifications",
            Description = "An array containing content classifications." + ""
        )]
        [JsonProperty(
            PropertyName   = "classifications"
        )] public List<Classificationsitem> Classifications;
        public virtual SelfDescribingJson GetJson()
        {
            String schema  = GetSchema();
            SelfDescribingJson json = new SelfDescribingJson(schema, this);
            return json;
        }
        /// <summary>
        /// The single entry is keyed "Classifications" and holds the list reference itself.
        /// </summary>
        public virtual Dictionary<string,object> GetData()
        {
            System.Reflection.FieldInfo[] fInfos = GetType().GetFields();
            Dictionary<string,object> data = new Dictionary<string, object>();
            foreach (System.Reflection.FieldInfo fInfo in fInfos){
                data.Add(fInfo.Name, fInfo.GetValue(this));
            }
            return data;
        }
        /// <summary>
        /// The version 1-0-2 here is separate from the ClassificationsItem schema version of the
        /// elements.
        /// </summary>
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.platform/content_classification_context/jsonschema/1-0-2";
        }
    }
	
}
