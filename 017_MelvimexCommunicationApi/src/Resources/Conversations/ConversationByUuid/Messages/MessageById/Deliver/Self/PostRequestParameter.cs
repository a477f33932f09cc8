/*
 * Builds the body of the self-delivery POST: a security level enum written through
 * TolerantStringEnumConverter, plus unmapped members that are copied between the private extension
 * store and AdditionalProperties when the body is read or written.
 */
using Newtonsoft.Json;

using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Self
{
    public class PostRequestParameter
    {
        [JsonProperty("securityLevel")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EDirectDeliverySecurityLevel SecurityLevel {get;set;} 

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// The copy gives callers their own dictionary, separate from the one the serializer fills.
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
            // If AdditionalProperties is null, whatever the extension store held stays and is
            // serialized.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        public static ValidatorBase SecurityLevel_Validator = new ValidatorBase(false);

        /// <summary>
        /// Checks the security level alone.
        /// </summary>
        public bool Validate()
        {
            return SecurityLevel_Validator.Validate(SecurityLevel);

        }
    }
}
