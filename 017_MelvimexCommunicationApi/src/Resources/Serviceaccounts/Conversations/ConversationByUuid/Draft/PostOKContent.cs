/*
 * Holds the body of a successful draft-send reply: the created message id, the message itself when
 * present, and any JSON properties the class does not declare. Json.NET collects those extras in
 * the private extension dictionary, and the two serialization callbacks copy it to and from the
 * public AdditionalProperties.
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
    public class PostOKContent : ResponseContent
    {
        
        /// <summary>
        /// ID of the created message
        /// </summary>
        [Newtonsoft.Json.JsonProperty("messageId")]
        public System.Int64 MessageId{ get; set; } 
        
        /// <summary>
        /// MessageId is a non-nullable long, so a reply lacking messageId leaves it at 0 rather
        /// than null.
        /// </summary>
        public static ValidatorNumber MessageId_Validator = new ValidatorNumber(null,null,false,null,false,true);

        [Newtonsoft.Json.JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public Melvimex.Communication.Api.Models.ConversationMessageResponse Message { get; set; }

        public static ValidatorBase Message_Validator = new ValidatorBase(false);
        
        [JsonIgnore]
        public Dictionary<String, Object> AdditionalProperties { get; set; }
        
        [JsonExtensionData]
        private Dictionary<String, Object> _additionalProperties { get; set; }

        [System.Runtime.Serialization.OnDeserializedAttribute]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // After reading, the extras are copied into a new dictionary, so later edits to
            // AdditionalProperties do not touch the private one until the next write.
            if(_additionalProperties != null)
                AdditionalProperties =  _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        [System.Runtime.Serialization.OnSerializingAttribute]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Before writing, the public dictionary is copied back so that edits to it are
            // emitted. If it is null, whatever the private one still holds is written.
            if(AdditionalProperties != null)
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        
	    public bool Validate()
	    {
		    return MessageId_Validator.Validate(this.MessageId);
	    }
    }
}
