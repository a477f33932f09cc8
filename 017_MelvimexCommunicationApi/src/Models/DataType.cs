/*
 * Holds two optional counts of recipients added to and removed from a conversation, plus any
 * unknown JSON members kept for round-tripping. Validate returns true for every instance, since
 * neither validator is consulted.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// DataType
    /// </summary>
    public  class DataType {
        /// <summary>
        /// To recipients added to conversation
        /// </summary>
        [JsonProperty("recipientsAdded", NullValueHandling = NullValueHandling.Ignore)]
        public long? RecipientsAdded { get; set; } = null;

        /// <summary>
        /// NullValueHandling.Ignore skips null counts on output, so a zero count is written but a
        /// missing one is not.
        /// </summary>
        public static ValidatorNumber RecipientsAdded_Validator = new ValidatorNumber(null, null, false, null, false, false);

        /// <summary>
        /// To recipients deleted from conversation
        /// </summary>
        [JsonProperty("recipientsDeleted", NullValueHandling = NullValueHandling.Ignore)]
        public long? RecipientsDeleted { get; set; } = null;

        public static ValidatorNumber RecipientsDeleted_Validator = new ValidatorNumber(null, null, false, null, false, false);

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        /// <summary>
        /// Extra JSON members land here on read. OnSerializing copies AdditionalProperties back
        /// here before Json.NET writes them out.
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
            // The copy happens only when the caller supplied extras. A null dictionary leaves the
            // read-time extras in place for output.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public bool Validate() {
            
            return true;
            
        }
    }

}
