/*
 * Carries four optional crop offsets as nullable doubles, and keeps any other JSON members in an
 * overflow dictionary so that they survive a read-then-write round trip through Json.NET. On
 * reading, the extension-data dictionary is copied into AdditionalProperties. Before writing,
 * AdditionalProperties is copied back so that Json.NET emits those members alongside the offsets.
 * Validate accepts every instance.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// CropSettings
    /// </summary>
    public  class CropSettings {
        /// <summary>
        /// Offset from bottom
        /// </summary>
        [JsonProperty("bottom", NullValueHandling = NullValueHandling.Ignore)]
        public double? Bottom { get; set; } = null;

        /// <summary>
        /// NullValueHandling.Ignore leaves null offsets out of the output. The fourth argument is
        /// 1.0 for Bottom and Right but 0.0 for Left and Top, and Validate never consults any of
        /// these four validators.
        /// </summary>
        public static ValidatorNumber Bottom_Validator = new ValidatorNumber(null, null, false, 1.0, false, false);

        /// <summary>
        /// Offset from left
        /// </summary>
        [JsonProperty("left", NullValueHandling = NullValueHandling.Ignore)]
        public double? Left { get; set; } = null;

        public static ValidatorNumber Left_Validator = new ValidatorNumber(null, null, false, 0.0, false, false);

        /// <summary>
        /// Offset from right
        /// </summary>
        [JsonProperty("right", NullValueHandling = NullValueHandling.Ignore)]
        public double? Right { get; set; } = null;

        public static ValidatorNumber Right_Validator = new ValidatorNumber(null, null, false, 1.0, false, false);

        /// <summary>
        /// Offset from top
        /// </summary>
        [JsonProperty("top", NullValueHandling = NullValueHandling.Ignore)]
        public double? Top { get; set; } = null;

        public static ValidatorNumber Top_Validator = new ValidatorNumber(null, null, false, 0.0, false, false);

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        /// <summary>
        /// Json.NET fills this with every JSON member that matches no property, and writes its
        /// entries back out as top-level members.
        /// </summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                // ToDictionary builds a fresh copy, so changes made to AdditionalProperties after
                // this point do not reach output until the next serialization.
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public bool Validate() {
            
            return true;
            
        }
    }

}
