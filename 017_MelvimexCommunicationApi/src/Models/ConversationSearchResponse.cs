/*
 * Holds one conversation search hit as Json.NET maps it: a conversation id plus an optional list
 * of file ids. Validate consults only the ConversationId validator, so a missing Files list never
 * fails validation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// ConversationSearchResponse
    /// </summary>
    public  class ConversationSearchResponse {
        /// <summary>
        /// Conversation ID
        /// </summary>
        [JsonProperty("conversationId")]
        public string ConversationId { get; set; } = null;

        public static ValidatorString ConversationId_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Ids of Nest files
        /// </summary>
        [JsonProperty("files", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Files { get; set; } = null;
    
        public static ValidatorArray Files_Validator = new ValidatorArray(null, null, false, false);


        public bool Validate() {
            
            // Files_Validator is never called here, so a result with null Files still passes.
            return ConversationId_Validator.Validate(ConversationId);
            
        }
    }

}
