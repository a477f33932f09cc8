/*
 * Models the JSON body sent to the KPN reference webhook: four string identifiers and a Fields
 * object, each written under its PascalCase name. No member sets NullValueHandling, so null values
 * are sent as explicit nulls. Unknown keys make a round trip through the private extension
 * dictionary and the two callbacks.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Net.Http;
using System.Web;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Webhooks.Kpn.ReferenceByUuid
{
    public class PostRequestParameter
    {
        public static ValidatorString DLRID_Validator = new ValidatorString(default(int?), default(int?), default(string), true);
        [JsonProperty("DLRID")]
        public string DLRID { get; set; }

        public static ValidatorString Service_Validator = new ValidatorString(default(int?), default(int?), default(string), true);
        [JsonProperty("Service")]
        public string Service { get; set; }

        public static ValidatorString MessageType_Validator = new ValidatorString(default(int?), default(int?), default(string), true);
        [JsonProperty("MessageType")]
        public string MessageType { get; set; }

        public static ValidatorString MessageID_Validator = new ValidatorString(default(int?), default(int?), default(string), true);
        [JsonProperty("MessageID")]
        public string MessageID { get; set; }

        public static ValidatorBase Fields_Validator = new ValidatorBase(true);
        [JsonProperty("Fields")]
        public Melvimex.Communication.Api.Models.FieldsType Fields { get; set; }

        [JsonIgnore()]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData()]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// After reading, copies any captured unknown keys into a new public dictionary. If nothing
        /// was captured, the public property is left as it was.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }

        /// <summary>
        /// Before writing, copies the public extras back so they are emitted next to the declared
        /// fields.
        /// </summary>
        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        public bool Validate()
        {
            // Checks the five members in the order they are declared and stops at the first
            // failure. For example, if Service fails, MessageType, MessageID and Fields are never
            // checked, and the caller learns only that the whole check failed.
            return (DLRID_Validator.Validate(DLRID)
                && Service_Validator.Validate(Service)
                && MessageType_Validator.Validate(MessageType)
                && MessageID_Validator.Validate(MessageID)
                && Fields_Validator.Validate(Fields));
        }

        public PostRequestParameter() { }
    }
}
