namespace Melvimex.Communication.Api.Models
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// One message inside a quote. Optional fields are left out of the JSON when null and are not
    /// checked by Validate.
    /// </summary>
    public class QuotedConversationMessage
    {
        // BatchDownload
        /// <summary>Gets or sets QuotedConversationMessage.BatchDownload</summary>
        [ JsonProperty("batchDownload", NullValueHandling = NullValueHandling.Ignore ) ]
        public bool? BatchDownload { get; set; }
        public static ValidatorBase BatchDownload_Validator = new ValidatorBase(
        false
        );
        
        // Bcc
        /// <summary>Gets or sets QuotedConversationMessage.Bcc</summary>
        [ JsonProperty("bcc") ]
        public bool Bcc { get; set; }
        public static ValidatorBase Bcc_Validator = new ValidatorBase(
        true
        );
        
        // Body
        /// <summary>Gets or sets QuotedConversationMessage.Body</summary>
        [ JsonProperty("body", NullValueHandling = NullValueHandling.Ignore ) ]
        public string Body { get; set; }
        public static ValidatorString Body_Validator = new ValidatorString(
        null,
        null,
        null,
        false
        );
        
        // ContentType
        /// <summary>Gets or sets QuotedConversationMessage.ContentType</summary>
        [ JsonProperty("contentType") ]
        public string ContentType { get; set; }
        /// <summary>
        /// The alternation splits the anchors: the first branch is tied only to the start of the
        /// text and the second only to the end. For example, "text/plain" and
        /// "application/melvimex-special+json" both match.
        /// </summary>
        public static ValidatorString ContentType_Validator = new ValidatorString(
        null,
        null,
        "^(text/(plain|html))|(application/melvimex-special\\+json)$",
        true
        );
        
        // Created
        /// <summary>Gets or sets QuotedConversationMessage.Created</summary>
        [ JsonProperty("created") ]
        public DateTimeOffset Created { get; set; }
        /// <summary>
        /// DateTimeOffset is a value type, so an absent "created" comes through as its default
        /// value rather than null.
        /// </summary>
        public static ValidatorBase Created_Validator = new ValidatorBase(
        true
        );
        
        // Files
        /// <summary>Gets or sets QuotedConversationMessage.Files</summary>
        [ JsonProperty("files") ]
        public ICollection<FileInResponse> Files { get; set; }
        /// <summary>
        /// Required, so a message with no attachments must still send an empty array, not null.
        /// </summary>
        public static ValidatorArray Files_Validator = new ValidatorArray(
        null,
        null,
        false,
        true
        );
        
        // Id
        /// <summary>Gets or sets QuotedConversationMessage.Id</summary>
        [ JsonProperty("id") ]
        public long Id { get; set; }
        /// <summary>
        /// The number check sets no bounds, so zero and negative ids pass.
        /// </summary>
        public static ValidatorNumber Id_Validator = new ValidatorNumber(
        null,
        null,
        false,
        null,
        false,
        true
        );
        
        // MessageDefinition
        /// <summary>Gets or sets QuotedConversationMessage.MessageDefinition</summary>
        [ JsonProperty("messageDefinition", NullValueHandling = NullValueHandling.Ignore ) ]
        public MessageDefinition MessageDefinition { get; set; }
        public static ValidatorBase MessageDefinition_Validator = new ValidatorBase(
        false
        );
        
        // Participant
        /// <summary>Gets or sets QuotedConversationMessage.Participant</summary>
        [ JsonProperty("participant") ]
        public Participant Participant { get; set; }
        public static ValidatorBase Participant_Validator = new ValidatorBase(
        true
        );
        
        // Revoked
        /// <summary>Gets or sets QuotedConversationMessage.Revoked</summary>
        [ JsonProperty("revoked") ]
        public bool Revoked { get; set; }
        public static ValidatorBase Revoked_Validator = new ValidatorBase(
        true
        );
        
        // Sender
        /// <summary>Gets or sets QuotedConversationMessage.Sender</summary>
        [ JsonProperty("sender") ]
        public string Sender { get; set; }
        public static ValidatorString Sender_Validator = new ValidatorString(
        255,
        null,
        "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$",
        true
        );
        
        // SentByDelegate
        /// <summary>Gets or sets QuotedConversationMessage.SentByDelegate</summary>
        [ JsonProperty("sentByDelegate", NullValueHandling = NullValueHandling.Ignore ) ]
        public Participant SentByDelegate { get; set; }
        public static ValidatorBase SentByDelegate_Validator = new ValidatorBase(
        false
        );


        // Validate
        /// <summary>
        /// QuotedConversationMessageの検証
        /// </summary>
        public bool Validate()
        {
            // Only required fields are checked, in declaration order, stopping at the first
            // failure. BatchDownload, Body, MessageDefinition and SentByDelegate are not checked.
            return true
                && Bcc_Validator.Validate(Bcc)
                && ContentType_Validator.Validate(ContentType)
                && Created_Validator.Validate(Created)
                && Files_Validator.Validate(Files)
                && Id_Validator.Validate(Id)
                && Participant_Validator.Validate(Participant)
                && Revoked_Validator.Validate(Revoked)
                && Sender_Validator.Validate(Sender)
                ;
        }
    }
}
