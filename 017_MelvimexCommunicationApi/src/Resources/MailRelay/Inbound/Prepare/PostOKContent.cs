using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;
using Melvimex.Communication.Api.Extenders;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound.Prepare
{
    /// <summary>
    /// Result of Prepare: the token to pass to Process. Both fields are required by their
    /// validators.
    /// </summary>
    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Registered token
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        
        public string Token { get; set; }
    
        /// <summary>
        /// ID to send in the header when sending new email in the same conversation. Empty when not sending a reply to a message.
        /// </summary>
        [JsonProperty(PropertyName = "conversationId")]
        
        public string ConversationId { get; set; }
    
        /// <summary>
        /// Both fields must pass for this to return true. An empty conversationId may still fail,
        /// depending on ValidatorString.
        /// </summary>
        public bool Validate()
        {
            return
            Token_Validator.Validate(this.Token)			&& 
            ConversationId_Validator.Validate(this.ConversationId)		;
        }
        
        // used validator fields
        public static ValidatorString Token_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString ConversationId_Validator = new ValidatorString(null, null, null, true);
    }
}
