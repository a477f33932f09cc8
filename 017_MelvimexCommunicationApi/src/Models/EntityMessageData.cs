/*
 * Keeps a message payload whose JSON members are all free-form. With no mapped properties,
 * Newtonsoft.Json puts every member into the private extension dictionary, and the two callbacks
 * copy it to and from AdditionalProperties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityMessageData
    {
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties {get; set;}

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties {get; set;}

        /// <summary>
        /// ToDictionary builds a new dictionary, so later edits to AdditionalProperties reach the
        /// JSON only through OnSerializing. The null checks keep ToDictionary from throwing
        /// ArgumentNullException.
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
    }
}
