/*
 * Defines analytics payload classes for the client side: two event bodies (screen viewed, external
 * action triggered) that only report their Iglu schema URI, and three contexts that implement the
 * Snowplow IContext interface. Each context has three methods. GetJson wraps the instance itself
 * with a hard-coded schema URI in a SelfDescribingJson. GetData copies the public fields into a
 * dictionary by reflection. GetSchema repeats the URI from GetJson. The Newtonsoft JsonProperty
 * attributes set the snake_case names used when an instance is serialized.
 */
using System.Collections.Generic;
using Snowplow.Tracker.Models;
using Snowplow.Tracker.Models.Contexts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters; 
using System.ComponentModel.DataAnnotations; 
using System.Reflection;

namespace Melvimex.Analytics.Models.Com.Melvimex.Client {
    /// <summary>
    /// Event body with no IContext methods. GetSchema is its only link to a schema, and both
    /// strings stay null unless set, since Required.Default does not demand them.
    /// </summary>
    public class ZofpScreenViewed {
		[Display(Name = "OpenedScreenId", Description = "The id of the screen that was opened.")]
        [JsonProperty(PropertyName = "opened_screen_id", Required = Required.Default)]
        public string OpenedScreenId;
        [Display(Name = "PreviousScreenId", Description = "The id of the screen seen by the user before the newly opened screen.")]
        [JsonProperty(PropertyName = "previous_screen_id", Required = Required.Default)]
        public string PreviousScreenId;

		/// <summary>
		/// The URI has the Iglu form iglu:vendor/name/jsonschema/MODEL-REVISION-ADDITION, so adding
		/// or renaming a field here should go with a matching schema version.
		/// </summary>
		public virtual string GetSchema()
        {
					return "iglu:com.melvimex.client/zofp_screen_viewed/jsonschema/1-0-0";
        }
    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ZofpScreenContext : IContext
    {
        [Display(Name = "ScreenId", Description = "The ID of the screen.")]
        [JsonProperty(PropertyName = "screen_id", Required = Required.Default)]
        public string ScreenId;
        [Display(Name = "ScreenName", Description = "A name of the screen. Preferably human-readable.")]
        [JsonProperty(PropertyName = "screen_name", Required = Required.Default)]
        public string ScreenName;

        /// <summary>
        /// Hands the instance itself to SelfDescribingJson, not the GetData dictionary. When
        /// Newtonsoft serializes it, the keys are the JsonProperty names (screen_id, screen_name),
        /// not the C# field names.
        /// </summary>
        public virtual SelfDescribingJson GetJson() {
            var schema = "iglu:com.melvimex.client/zofp_screen_context/jsonschema/1-0-0";

            return new SelfDescribingJson(schema, this);
        }

        /// <summary>
        /// Reflects over the runtime type's public fields, so keys are C# names such as ScreenId,
        /// not screen_id, and an unset string maps to null. Because it uses GetType(), fields added
        /// by a subclass are included too, and a subclass field hiding one of the same name would
        /// make Add throw on the duplicate key.
        /// </summary>
        public virtual Dictionary<string, dynamic> GetData() {
            var fields = GetType().GetFields();
            Dictionary<string, dynamic> extractedFields = new Dictionary<string, dynamic>();

            foreach (var field in fields) {
                extractedFields.Add(field.Name, field.GetValue(this));
            }

            return extractedFields;
        }

        /// <summary>
        /// Must return the same string as GetJson. The URI is written out twice, so a version
        /// change has to be made in both places.
        /// </summary>
        public virtual string GetSchema()
        {
            return "iglu:com.melvimex.client/zofp_screen_context/jsonschema/1-0-0";
        }

    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    /// <summary>
    /// Context with a single string field, so GetData on it yields one entry, keyed ZofpInstanceId.
    /// </summary>
    public class ZofpInstanceContext : IContext
    {
        [Display(Name = "ZofpInstanceId", Description = "The InstanceId set in Melvimex.Config file.")]
        [JsonProperty(PropertyName = "zofp_instance_id", Required = Required.Default)]
        public string ZofpInstanceId;

        public virtual SelfDescribingJson GetJson() {
            var schema = "iglu:com.melvimex.client/zofp_instance_context/jsonschema/1-0-0";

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
            return "iglu:com.melvimex.client/zofp_instance_context/jsonschema/1-0-0";
        }

    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Client {
    /// <summary>
    /// Event body shaped like ZofpScreenViewed: two plain strings with no default value, plus the
    /// schema URI.
    /// </summary>
    public class ZofpExternalActionTriggered {
		[Display(Name = "ActionId", Description = "An identifier for the action that was invoked. It is unique.")]
        [JsonProperty(PropertyName = "action_id", Required = Required.Default)]
        public string ActionId;
        [Display(Name = "ActionName", Description = "Name of the action, e.g. reply, reply-all, save-draft. Preferably human-readable.")]
        [JsonProperty(PropertyName = "action_name", Required = Required.Default)]
        public string ActionName;

		public virtual string GetSchema()
        {
					return "iglu:com.melvimex.client/zofp_external_action_triggered/jsonschema/1-0-0";
        }
    }
}
namespace Melvimex.Analytics.Models.Com.Melvimex.Client
{
    public class ZofpDraftContext : IContext
    {
        /// <summary>
        /// StringEnumConverter makes Newtonsoft write the member name, e.g. REPLY_TO_ALL instead of
        /// 1. Renaming a member therefore changes the value sent, while reordering members does
        /// not.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum EDraftType
        {
        [System.ComponentModel.Description("NEW_CONVERSATION")]
                    NEW_CONVERSATION, 
            
            [System.ComponentModel.Description("REPLY_TO_ALL")]
                    REPLY_TO_ALL, 
            
            [System.ComponentModel.Description("REPLY_TO_SENDER")]
                    REPLY_TO_SENDER, 
            
            [System.ComponentModel.Description("FORWARD_SINGLE")]
                    FORWARD_SINGLE, 
            
            [System.ComponentModel.Description("FORWARD_ALL")]
                    FORWARD_ALL }
        [Display(Name = "DraftCorrelationId", Description = "The EntryId set by Outlook for this specific email draft.")]
        [JsonProperty(PropertyName = "draft_correlation_id", Required = Required.Default)]
        public string DraftCorrelationId;
        /// <summary>
        /// Plain bool, so it reads false unless set and has no separate unknown state.
        /// </summary>
        [Display(Name = "SecureSendEnabled", Description = "Is true if Melvimex is switched on for the draft and false if it is not.")]
        [JsonProperty(PropertyName = "secure_send_enabled", Required = Required.Default)]
        public bool SecureSendEnabled;
        /// <summary>
        /// Non-nullable, so a draft whose type was never assigned defaults to the first member,
        /// NEW_CONVERSATION, with value 0.
        /// </summary>
        [Display(Name = "DraftType", Description = "A classification of the draft as new conversation, reply or forward.")]
        [JsonProperty(PropertyName = "draft_type", Required = Required.Default)]
        public EDraftType DraftType;

        public virtual SelfDescribingJson GetJson() {
            var schema = "iglu:com.melvimex.client/zofp_draft_context/jsonschema/1-0-2";

            return new SelfDescribingJson(schema, this);
        }

        /// <summary>
        /// For this class GetData yields three entries: DraftCorrelationId, SecureSendEnabled and
        /// DraftType, the last as the boxed enum value, not its string. The nested EDraftType is a
        /// type, not a field, so it does not appear.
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
            return "iglu:com.melvimex.client/zofp_draft_context/jsonschema/1-0-2";
        }

    }
}
