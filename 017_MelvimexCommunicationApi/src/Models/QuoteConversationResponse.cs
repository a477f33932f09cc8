/*
 * Holds the conversation part of a quote, mapped to and from JSON by Newtonsoft.Json. Each
 * property is paired with a static validator that is built once and shared by every instance.
 * Validate runs the validators of HasAccess, Id, QuotedParticipant, QuoteRecipients and Subject in
 * that order. Share is left out of Validate.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// A quote of a conversation
    /// </summary>
    public class QuoteConversationResponse
    {
        // HasAccess
        /// <summary>Gets or sets QuoteConversationResponse.HasAccess</summary>
        [ JsonProperty("hasAccess") ]
        public bool HasAccess { get; set; }
        /// <summary>
        /// In every validator here, the last argument is true exactly for the properties that are
        /// written to JSON even when null. HasAccess is a plain bool, so a body without "hasAccess"
        /// still gives false, and this validator always receives a value.
        /// </summary>
        public static ValidatorBase HasAccess_Validator = new ValidatorBase(
        true
        );
        
        // Id
        /// <summary>Gets or sets QuoteConversationResponse.Id</summary>
        [ JsonProperty("id") ]
        public string Id { get; set; }
        public static ValidatorString Id_Validator = new ValidatorString(
        null,
        null,
        null,
        true
        );
        
        // QuotedParticipant
        /// <summary>Gets or sets QuoteConversationResponse.QuotedParticipant</summary>
        [ JsonProperty("quotedParticipant") ]
        public Participant QuotedParticipant { get; set; }
        public static ValidatorBase QuotedParticipant_Validator = new ValidatorBase(
        true
        );
        
        // QuoteRecipients
        /// <summary>Gets or sets QuoteConversationResponse.QuoteRecipients</summary>
        [ JsonProperty("quoteRecipients") ]
        public ICollection<Participant> QuoteRecipients { get; set; }
        public static ValidatorArray QuoteRecipients_Validator = new ValidatorArray(
        null,
        null,
        false,
        true
        );
        
        // Share
        /// <summary>Gets or sets QuoteConversationResponse.Share</summary>
        [ JsonProperty("share", NullValueHandling = NullValueHandling.Ignore ) ]
        public string Share { get; set; }
        /// <summary>
        /// Share is the only property here that is omitted from JSON when null. Its validator is
        /// built with false as the last argument and is never called by Validate, so any string, or
        /// null, passes.
        /// </summary>
        public static ValidatorString Share_Validator = new ValidatorString(
        null,
        null,
        null,
        false
        );
        
        // Subject
        /// <summary>Gets or sets QuoteConversationResponse.Subject</summary>
        [ JsonProperty("subject") ]
        public string Subject { get; set; }
        public static ValidatorString Subject_Validator = new ValidatorString(
        255,
        0,
        null,
        true
        );


        // Validate
        /// <summary>
        /// QuoteConversationResponseの検証
        /// </summary>
        public bool Validate()
        {
            // The leading true lets each check sit on its own && line. Evaluation runs left to
            // right and short-circuits: if Id_Validator returns false, the QuotedParticipant,
            // QuoteRecipients and Subject validators are never called, and the result is false.
            return true
                && HasAccess_Validator.Validate(HasAccess)
                && Id_Validator.Validate(Id)
                && QuotedParticipant_Validator.Validate(QuotedParticipant)
                && QuoteRecipients_Validator.Validate(QuoteRecipients)
                && Subject_Validator.Validate(Subject)
                ;
        }
    }
}
