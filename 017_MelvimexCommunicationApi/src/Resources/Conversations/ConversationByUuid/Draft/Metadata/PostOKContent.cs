/*
 * Models the successful reply to the metadata POST: a metadata object plus any unmapped JSON
 * members. The unmapped members are kept in a private extension dictionary and copied to and from
 * the public AdditionalProperties around deserialization and serialization.
 */
using Newtonsoft.Json;

using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata
{
    public class PostOKContent : ResponseContent
    {

        [JsonProperty("metadata")]
        public Melvimex.Communication.Api.Models.CommonMetadata Metadata {get;set;} 

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// After reading, the extra members are copied into a new dictionary, so edits to
        /// AdditionalProperties leave the extension store alone until the next serialization.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// When AdditionalProperties is null, the extension store keeps what it held, so extra
        /// members read earlier are still written out.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        public static ValidatorBase Metadata_Validator = new ValidatorBase(false);

        /// <summary>
        /// Only Metadata is checked.
        /// </summary>
        public bool Validate()
        {
            return Metadata_Validator.Validate(Metadata);

        }
    }
}
