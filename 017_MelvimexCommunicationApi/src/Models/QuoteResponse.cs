/*
 * Wraps a quote result: one QuoteConversationResponse, one QuotedConversationMessage and a
 * collection of them. All three are written under fixed JSON names even when null. Validate calls
 * only the three static validators and does not itself call the nested objects' Validate methods.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// A quote response
    /// </summary>
    public class QuoteResponse
    {
        // Conversation
        /// <summary>Gets or sets QuoteResponse.Conversation</summary>
        [ JsonProperty("conversation") ]
        public QuoteConversationResponse Conversation { get; set; }
        public static ValidatorBase Conversation_Validator = new ValidatorBase(
        true
        );
        
        // Message
        /// <summary>Gets or sets QuoteResponse.Message</summary>
        [ JsonProperty("message") ]
        public QuotedConversationMessage Message { get; set; }
        public static ValidatorBase Message_Validator = new ValidatorBase(
        true
        );
        
        // Messages
        /// <summary>Gets or sets QuoteResponse.Messages</summary>
        [ JsonProperty("messages") ]
        public ICollection<QuotedConversationMessage> Messages { get; set; }
        public static ValidatorArray Messages_Validator = new ValidatorArray(
        null,
        null,
        false,
        true
        );


        // Validate
        /// <summary>
        /// QuoteResponseの検証
        /// </summary>
        public bool Validate()
        {
            // Because && short-circuits, a false from Conversation_Validator means the Message and
            // Messages validators are never called.
            return true
                && Conversation_Validator.Validate(Conversation)
                && Message_Validator.Validate(Message)
                && Messages_Validator.Validate(Messages)
                ;
        }
    }
}
