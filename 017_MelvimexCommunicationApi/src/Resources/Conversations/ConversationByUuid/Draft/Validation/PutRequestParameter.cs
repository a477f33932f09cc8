/*
 * Builds the body of the draft validation PUT. It holds the draft, an optional download grant
 * token that is omitted from JSON when null, and extra members kept in AdditionalProperties. Those
 * members are copied to and from the private extension store when the body is read or written.
 */
using Newtonsoft.Json;

using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Validation
{
    public class PutRequestParameter
    {
        [JsonProperty("draft")]
        public Melvimex.Communication.Api.Models.ConversationDraftRequest Draft {get;set;} 
        [JsonProperty("downloadGrantToken" , NullValueHandling = NullValueHandling.Ignore)]
        
        public string DownloadGrantToken {get;set;} 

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
            // A null AdditionalProperties leaves the extension store as it was, so members read
            // before are still written.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        public static ValidatorBase Draft_Validator = new ValidatorBase(false);
        /// <summary>
        /// The pattern takes two shapes. One is three dot-separated segments of letters, digits and
        /// a few punctuation marks, the first starting with "eyJ". The other is "Z", three
        /// dot-separated digit groups, and a final segment that may also hold '/'.
        /// </summary>
        public static ValidatorString DownloadGrantToken_Validator = new ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);

        /// <summary>
        /// Returns the Draft check alone; the token pattern is not applied in this method.
        /// </summary>
        public bool Validate()
        {
            return Draft_Validator.Validate(Draft);

        }
    }
}
