using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;
using Melvimex.Communication.Api.Extenders;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.MailRelay.Inbound.Process
{
    /// <summary>
    /// Body for processing an inbound mail. Draft and Token are required, and the token comes from
    /// a prior Prepare call.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// The parsed email.
        /// </summary>
        [JsonProperty(PropertyName = "draft")]
        
        public DraftRequest Draft { get; set; }
    
        /// <summary>
        /// Optional. Set this parameter to link a new message to a previous conversation.
        /// </summary>
        [JsonProperty(PropertyName = "inReplyToConversationId", NullValueHandling = NullValueHandling.Ignore)]
        
        public string InReplyToConversationId { get; set; }
    
        /// <summary>
        /// A previously registered token. See the prepare endpoint.
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        
        public string Token { get; set; }
    
        /// <summary>
        /// InReplyToConversationId is optional and is not checked here.
        /// </summary>
        public bool Validate()
        {
            return
            Draft_Validator.Validate(this.Draft)			&& 
            Token_Validator.Validate(this.Token)		;
        }
        
        // used validator fields
        public static ValidatorBase Draft_Validator = new ValidatorBase(true);
        public static ValidatorString InReplyToConversationId_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString Token_Validator = new ValidatorString(null, null, null, true);
    }
}
