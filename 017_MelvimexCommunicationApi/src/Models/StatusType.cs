/*
 * A JSON model of a status record: a timestamp, a value string, a status code enum and an optional
 * error value, with unmapped JSON members kept in a side dictionary. Output uses the capitalised
 * member names given in the attributes. Deserialization fills the private extension data, and
 * OnDeserialized copies it to AdditionalProperties. OnSerializing copies it back before writing.
 * Validate checks the three non-optional properties in declaration order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// StatusType
    /// </summary>
    public class StatusType  {
        [JsonProperty("StatusDateTime")]
        public DateTimeOffset StatusDateTime {get; set;}

        [JsonProperty("StatusValue")]
        public string StatusValue {get; set;}

        [JsonProperty("StatusCode")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EKpnStatusCode StatusCode {get; set;}

        /// <summary>
        /// This is the only property dropped from output when null and the only one Validate does
        /// not check, so a record without an error still passes.
        /// </summary>
        [JsonProperty("ErrorValue", NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorValue {get; set;}

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// Copying makes AdditionalProperties a different dictionary from the one Newtonsoft
        /// filled. Later edits to it do not change the private data until OnSerializing runs.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            if (_additionalProperties != null) {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context) {
            if (AdditionalProperties != null) {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public static ValidatorBase StatusDateTime_Validator = new ValidatorBase(true);
        public static ValidatorString StatusValue_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase StatusCode_Validator = new ValidatorBase(true);
        public static ValidatorString ErrorValue_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Returns false at the first failure, checking StatusDateTime, then StatusValue, then
        /// StatusCode. Each check uses a validator built with true as its last argument.
        /// </summary>
        public bool Validate() {
            if (!StatusDateTime_Validator.Validate(StatusDateTime)) { return false; }
            if (!StatusValue_Validator.Validate(StatusValue)) { return false; }
            if (!StatusCode_Validator.Validate(StatusCode)) { return false; }
            return true;
        }
    }
}
