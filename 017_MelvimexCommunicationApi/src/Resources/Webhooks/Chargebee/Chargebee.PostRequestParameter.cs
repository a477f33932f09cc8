/*
 * Models the JSON body posted to the Chargebee webhook endpoint, with snake_case keys for event
 * details and a content object. Optional string and timestamp fields are left out of the output
 * when null, while id and content are always written. Unknown keys survive a read and write
 * through the private extension dictionary and the two serialization callbacks.
 */
using System;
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

namespace Melvimex.Communication.Api.Resources.Webhooks.Chargebee
{
    public class PostRequestParameter
    {
        public static ValidatorString ApiVersion_Validator = new ValidatorString(default(int?), default(int?), default(string), false);
        [JsonProperty("api_version", NullValueHandling = NullValueHandling.Ignore)]
        public string ApiVersion { get; set; }

        public static ValidatorString EventType_Validator = new ValidatorString(default(int?), default(int?), default(string), false);
        [JsonProperty("event_type", NullValueHandling = NullValueHandling.Ignore)]
        public string EventType { get; set; }

        public static ValidatorString Id_Validator = new ValidatorString(default(int?), default(int?), default(string), true);
        [JsonProperty("id")]
        public string Id { get; set; }

        public static ValidatorString Object_Validator = new ValidatorString(default(int?), default(int?), default(string), false);
        [JsonProperty("object", NullValueHandling = NullValueHandling.Ignore)]
        public string Object { get; set; }

        public static ValidatorNumber OccurredAt_Validator = new ValidatorNumber(default(double?), default(double?), false, default(double?), false, false);
        /// <summary>
        /// A nullable long, so a missing occurred_at key leaves it null, and it is then left out
        /// again when the object is written.
        /// </summary>
        [JsonProperty("occurred_at", NullValueHandling = NullValueHandling.Ignore)]
        public long? OccurredAt { get; set; }

        public static ValidatorString Source_Validator = new ValidatorString(default(int?), default(int?), default(string), false);
        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        public string Source { get; set; }

        public static ValidatorString User_Validator = new ValidatorString(default(int?), default(int?), default(string), false);
        [JsonProperty("user", NullValueHandling = NullValueHandling.Ignore)]
        public string User { get; set; }

        public static ValidatorString WebhookStatus_Validator = new ValidatorString(default(int?), default(int?), default(string), false);
        [JsonProperty("webhook_status", NullValueHandling = NullValueHandling.Ignore)]
        public string WebhookStatus { get; set; }

        /// <summary>
        /// Content is a model object, not a string, so it gets the base validator. Like id, it has
        /// no NullValueHandling, so a null value is sent as null.
        /// </summary>
        public static ValidatorBase Content_Validator = new ValidatorBase(true);
        [JsonProperty("content")]
        public Melvimex.Communication.Api.Models.ContentType Content { get; set; }

        [JsonIgnore()]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData()]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// After reading, copies the captured unknown keys into a new public dictionary. If nothing
        /// was captured, AdditionalProperties keeps whatever value it already had.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }

        /// <summary>
        /// Copies the public extra keys back just before writing, so Newtonsoft emits them next to
        /// the declared properties.
        /// </summary>
        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// Returns true only when Id passes and then Content passes. The &amp;&amp; skips Content
        /// when Id fails, and the other fields play no part.
        /// </summary>
        public bool Validate()
        {
            return (Id_Validator.Validate(Id)
                && Content_Validator.Validate(Content));
        }

        public PostRequestParameter() { }
    }
}
