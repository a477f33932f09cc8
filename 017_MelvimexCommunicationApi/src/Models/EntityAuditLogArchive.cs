/*
 * Maps a JSON object with an optional name, omitted when null, and round-trips JSON members the
 * model does not describe: Newtonsoft.Json fills a private extension dictionary that callbacks
 * copy to and from AdditionalProperties.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Communication.Api.Models
{
#pragma warning disable // Disable all warnings

    /// <summary>
    /// EntityAuditLogArchive Model
    /// </summary>
    public partial class EntityAuditLogArchive
    {
        /// <summary>
        /// Property `name`
        /// </summary>
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// Properties not described by the model
        /// </summary>
        [JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }

        /// <summary>
        /// Newtonsoft.Json puts every unmatched JSON member here when reading, and writes its
        /// entries back as top-level members when writing.
        /// </summary>
        [JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }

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
                // Runs before writing, so entries added to AdditionalProperties reach the output;
                // a null AdditionalProperties leaves this dictionary unchanged.
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
    }
}
