using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// DraftQuoteResponse
    /// </summary>
    public  class DraftQuoteResponse {
        /// <summary>
        /// Gets or Sets Conversation
        /// </summary>
        [JsonProperty("conversation")]
        public QuoteConversationResponse Conversation { get; set; } = null;

        /// <summary>
        /// Conversation and Message have no NullValueHandling.Ignore, so when they are unset they
        /// are serialized as explicit nulls.
        /// </summary>
        public static ValidatorBase Conversation_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or Sets Message
        /// </summary>
        [JsonProperty("message")]
        public QuotedConversationMessage Message { get; set; } = null;

        public static ValidatorBase Message_Validator = new ValidatorBase(true);

        /// <summary>
        /// All Conversation Messages including Quoted Messages, up to and including RequestedMessageId
        /// </summary>
        [JsonProperty("messages")]
        public ICollection<QuotedConversationMessage> Messages { get; set; } = null;

        public static ValidatorArray Messages_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// The Quote share id, used for linking pages part of the Quote (For example back to the Reader link)
        /// </summary>
        [JsonProperty("shareId")]
        public string ShareId { get; set; } = null;

        public static ValidatorString ShareId_Validator = new ValidatorString(null, null, null, true);


        /// <summary>
        /// All four fields are checked in order, and the first failure stops evaluation. The nested
        /// Conversation and Message objects are passed to ValidatorBase as a whole, and their own
        /// Validate methods are not called here.
        /// </summary>
        public bool Validate() {
            
            return Conversation_Validator.Validate(Conversation) && Message_Validator.Validate(Message) && Messages_Validator.Validate(Messages) && ShareId_Validator.Validate(ShareId);
            
        }
    }

}
