using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Melvimex.Communication.Api.Extenders;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process
{
    /// <summary>
    /// Process success payload. ConversationId is optional and omitted from the JSON when null.
    /// </summary>
    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Optional. The ID from the conversation when an email is forwarded. This ID can be used to list conversations with the conversation endpoint.
        /// </summary>
        [JsonProperty(PropertyName = "conversationId", NullValueHandling = NullValueHandling.Ignore)]
        
        public string ConversationId { get; set; }
    
        /// <summary>
        /// This always returns true, because the only field is optional.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
        
        // used validator fields
        public static ValidatorString ConversationId_Validator = new ValidatorString(null, null, null, false);
    }
}
