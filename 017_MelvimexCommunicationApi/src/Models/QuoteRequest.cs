/*
 * Carries the parameters of a quote request serialized with Newtonsoft.Json: a conversation id, an
 * optional download grant, one message id and a list of message ids. DownloadGrant, MessageId and
 * MessageIds are omitted from the JSON when null. Their validators are built with false as the
 * last argument and are not run by Validate.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Query request
    /// </summary>
    public class QuoteRequest
    {
        // ConversationId
        /// <summary>Gets or sets QuoteRequest.ConversationId</summary>
        [ JsonProperty("conversationId") ]
        public string ConversationId { get; set; }
        public static ValidatorString ConversationId_Validator = new ValidatorString(
        null,
        null,
        null,
        true
        );
        
        // DownloadGrant
        /// <summary>Gets or sets QuoteRequest.DownloadGrant</summary>
        [ JsonProperty("downloadGrant", NullValueHandling = NullValueHandling.Ignore ) ]
        public string DownloadGrant { get; set; }
        /// <summary>
        /// Each of the two alternatives is anchored at both ends. The first is three dot-separated
        /// segments of letters, digits and a few symbols, the first segment beginning with "eyJ".
        /// The second is "Z", then three dot-separated digit runs, then a fourth segment that may
        /// also contain '/'.
        /// </summary>
        public static ValidatorString DownloadGrant_Validator = new ValidatorString(
        null,
        null,
        "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$",
        false
        );
        
        // MessageId
        /// <summary>Gets or sets QuoteRequest.MessageId</summary>
        [ JsonProperty("messageId", NullValueHandling = NullValueHandling.Ignore ) ]
        public long? MessageId { get; set; }
        public static ValidatorNumber MessageId_Validator = new ValidatorNumber(
        null,
        null,
        false,
        null,
        false,
        false
        );
        
        // MessageIds
        /// <summary>Gets or sets QuoteRequest.MessageIds</summary>
        [ JsonProperty("messageIds", NullValueHandling = NullValueHandling.Ignore ) ]
        public ICollection<long> MessageIds { get; set; }
        public static ValidatorArray MessageIds_Validator = new ValidatorArray(
        null,
        null,
        false,
        false
        );


        // Validate
        /// <summary>
        /// QuoteRequestの検証
        /// </summary>
        public bool Validate()
        {
            // Only ConversationId is checked, so a DownloadGrant that breaks its pattern still
            // passes Validate.
            return true
                && ConversationId_Validator.Validate(ConversationId)
                ;
        }
    }
}
