/*
 * Carries the body for sending a conversation draft: the draft itself, an impersonated string, an
 * optional download token and notification suppressions. Json.NET writes the declared properties
 * plus any entries in AdditionalProperties, which the serializing callback copies into the private
 * extension dictionary. Validate checks only Draft and Impersonated.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Serviceaccounts.Conversations.ConversationByUuid.Draft
{
    public class PostRequestParameter
    {

        /// <summary>
        /// About sending of draft that was present in conversation and now being just sent as part of new message
        /// </summary>
        [Newtonsoft.Json.JsonProperty("draft")]
        public Melvimex.Communication.Api.Models.ConversationDraftRequest Draft{ get; set; } 
        
        public static ValidatorBase Draft_Validator = new ValidatorBase(true);

        [Newtonsoft.Json.JsonProperty("downloadGrantToken", NullValueHandling = NullValueHandling.Ignore)]
        public System.String DownloadGrantToken { get; set; }

        /// <summary>
        /// The pattern has two alternatives. The first is three dot-separated runs of letters,
        /// digits and a few punctuation characters, the first run starting with eyJ. The second is
        /// Z, three dot-separated digit runs, and a final run that may also contain /.
        /// </summary>
        public static ValidatorString DownloadGrantToken_Validator = new ValidatorString(null,null,"^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$",false);

        /// <summary>
        /// Impersonated has no null-handling setting, so a null value is written as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("impersonated")]
        public System.String Impersonated{ get; set; } 
        
        public static ValidatorString Impersonated_Validator = new ValidatorString(null,null,null,true);

        [Newtonsoft.Json.JsonProperty("notificationSuppressions", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<System.String> NotificationSuppressions { get; set; }

        public static ValidatorArray NotificationSuppressions_Validator = new ValidatorArray(null,0,true,false);
        
        [JsonIgnore]
        public Dictionary<String, Object> AdditionalProperties { get; set; }
        
        [JsonExtensionData]
        private Dictionary<String, Object> _additionalProperties { get; set; }

        [System.Runtime.Serialization.OnDeserializedAttribute]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Extras read from JSON land in a fresh dictionary, so AdditionalProperties is null
            // when the JSON had none.
            if(_additionalProperties != null)
                AdditionalProperties =  _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        [System.Runtime.Serialization.OnSerializingAttribute]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if(AdditionalProperties != null)
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        
	    public bool Validate()
	    {
		    // && stops at the first failure, so Impersonated is not checked when the Draft
		    // validator rejects the draft.
		    return Draft_Validator.Validate(this.Draft) && Impersonated_Validator.Validate(this.Impersonated);
	    }
    }
}
