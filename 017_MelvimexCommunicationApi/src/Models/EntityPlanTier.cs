/*
 * Holds one pricing tier with optional starting and ending units and a price, using snake_case
 * JSON names unlike the other models here. Unmapped JSON members go to the extension dictionary,
 * and the serialization callbacks copy them to and from AdditionalProperties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityPlanTier
    {
        /// <summary>
        /// This is nullable and ignored when null, so a tier without a start or an end simply omits
        /// "starting_unit" or "ending_unit".
        /// </summary>
        [JsonProperty("starting_unit", NullValueHandling = NullValueHandling.Ignore)]
        public long? StartingUnit {get; set;}

        [JsonProperty("ending_unit", NullValueHandling = NullValueHandling.Ignore)]
        public long? EndingUnit {get; set;}

        [JsonProperty("price")]
        public long Price {get; set;}

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties {get; set;}

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties {get; set;}

        /// <summary>
        /// Copies into a new dictionary after reading. For example, {"price": 5, "currency": "x"}
        /// gives Price 5 and leaves AdditionalProperties holding only "currency".
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
			{
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
			{
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public static ValidatorNumber StartingUnit_Validator = new ValidatorNumber(null, null, false, null, false, false);

        public static ValidatorNumber EndingUnit_Validator = new ValidatorNumber(null, null, false, null, false, false);

        public static ValidatorNumber Price_Validator = new ValidatorNumber(null, null, false, null, false, true);

        /// <summary>
        /// Price is the only validator ending in true, and it is the only check.
        /// </summary>
        public bool Validate()
        {
            return Price_Validator.Validate(Price);
        }
    }
}
