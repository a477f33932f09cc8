#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using System;
    using Newtonsoft.Json.Linq;

    /// <summary>The message data for the conversation log.</summary>
    public class ConversationLogMessageData 
    {
        /// <summary>The unique id of the conversation</summary>
        [JsonProperty("conversationId")]
        public string ConversationId { get; set; }

        /// <summary>The unique id of the message</summary>
        [JsonProperty("messageId")]
        public long MessageId { get; set; }

        /// <summary>The account of the event, or null for system events</summary>
        [JsonProperty("from")]
        public string From { get; set; }

        /// <summary>List of accounts included as receivers of the message</summary>
        [JsonProperty("to")]
        public System.Collections.Generic.ICollection<string> To { get; set; }

        /// <summary>Message subject</summary>
        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>Gets or sets the list of extended attachment metadata entities.</summary>
        [JsonProperty("attachments")]
        public System.Collections.Generic.ICollection<CommonAttachment> Attachments { get; set; }

        /// <summary>Gets or sets the message creation date and time (UTC).</summary>
        [JsonProperty("created")]
        public DateTimeOffset Created { get; set; }

        #region Validators
        /// <summary>
        /// ConversationId is a string while MessageId is a long, so the two ids are not
        /// interchangeable.
        /// </summary>
        public static ValidatorString ConversationId_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorNumber MessageId_Validator = new ValidatorNumber(null, null, false, null, false, true);

        /// <summary>
        /// The summary allows From to be null, yet From still goes through the same validator as
        /// the other addresses, including the e-mail pattern.
        /// </summary>
        public static ValidatorString From_Validator = new ValidatorString(255, null, @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", true);

        /// <summary>
        /// To may be null when its key is missing from the JSON, and an empty array gives an empty
        /// collection.
        /// </summary>
        public static ValidatorArray To_Validator = new ValidatorArray(null, null, false, true);

        public static ValidatorString Subject_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Attachments uses the only array validator here with set arguments (50, 0, true); the
        /// others pass null, null, false.
        /// </summary>
        public static ValidatorArray Attachments_Validator = new ValidatorArray(50, 0, true, true);

        /// <summary>
        /// Created is a value type, so an absent "created" gives DateTimeOffset.MinValue instead of
        /// null.
        /// </summary>
        public static ValidatorBase Created_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            // The checks use &&, so they stop at the first failing field. Later fields such as
            // Attachments are then not checked.
            return ConversationId_Validator.Validate(ConversationId) && MessageId_Validator.Validate(MessageId) && From_Validator.Validate(From) && To_Validator.Validate(To) && Subject_Validator.Validate(Subject) && Attachments_Validator.Validate(Attachments) && Created_Validator.Validate(Created);
        }
        #endregion
    }
}
#pragma warning restore 1591
