/*
 * Carries an optional category and its label, each omitted from the JSON when null, and keeps
 * unknown JSON members: the private extension dictionary collected by Newtonsoft.Json is copied
 * into AdditionalProperties after reading and copied back before writing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Communication.Api.Models
{
#pragma warning disable // Disable all warnings

    /// <summary>
    /// EntityAuditLogCategory Model
    /// </summary>
    public partial class EntityAuditLogCategory
    {
        /// <summary>
        /// Property `category`
        /// </summary>
        [JsonProperty("category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category { get; set; }

        /// <summary>
        /// Property `categoryLabel`
        /// </summary>
        [JsonProperty("categoryLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string CategoryLabel { get; set; }

        /// <summary>
        /// Properties not described by the model
        /// </summary>
        [JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }

        /// <summary>
        /// This is the extension data store; AdditionalProperties is marked JsonIgnore, so only
        /// this dictionary's entries reach the JSON.
        /// </summary>
        [JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                // A new dictionary is built, so keys added or removed in AdditionalProperties
                // after reading do not change this store until OnSerializing runs.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // If AdditionalProperties is null, the members kept from the last read are still
            // written.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
    }
}
