/*
 * A JSON model of trim settings, made of a pixel colour enum and a colour tolerance. It keeps
 * unmapped JSON members in AdditionalProperties by copying them in on deserialization and out
 * again before serialization. Validate checks the colour, then the tolerance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// TrimSettings
    /// </summary>
    public class TrimSettings  {
        [JsonProperty("trimPixelColor")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ETrimPixelColor TrimPixelColor {get; set;}

        /// <summary>
        /// A non-nullable double, so a missing member leaves it at 0, and the value is always
        /// written.
        /// </summary>
        [JsonProperty("colorTolerance")]
        public double ColorTolerance {get; set;}

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            if (_additionalProperties != null) {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context) {
            // A null AdditionalProperties leaves the private dictionary unchanged, so members read
            // earlier are still written.
            if (AdditionalProperties != null) {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public static ValidatorBase TrimPixelColor_Validator = new ValidatorBase(true);
        /// <summary>
        /// Unlike the other number validators in these models, this one gets 442 and 0 where the
        /// optional number validators get nulls, and it has true as its last argument.
        /// </summary>
        public static ValidatorNumber ColorTolerance_Validator = new ValidatorNumber(null, 442, false, 0, false, true);

        /// <summary>
        /// Returns false at the first failure. Both properties are value types, so neither can be
        /// null when checked.
        /// </summary>
        public bool Validate() {
            if (!TrimPixelColor_Validator.Validate(TrimPixelColor)) { return false; }
            if (!ColorTolerance_Validator.Validate(ColorTolerance)) { return false; }
            return true;
        }
    }
}
