/*
 * Builds the body of the service-delivery POST: a uuid string, with unmapped JSON members mirrored
 * between the private extension store and the public AdditionalProperties across deserialization
 * and serialization.
 */
using Newtonsoft.Json;

using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

using Melvimex.Communication.Api.Base;


namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Service
{
    public class PostRequestParameter
    {
        [JsonProperty("uuid")]
        public string Uuid {get;set;} 

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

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
            // A null AdditionalProperties leaves the extension store as it was, so extra members
            // read earlier are still written.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// The result rests on Uuid_Validator alone.
        /// </summary>
        public bool Validate()
        {
            return Uuid_Validator.Validate(Uuid);

        }
    }
}
