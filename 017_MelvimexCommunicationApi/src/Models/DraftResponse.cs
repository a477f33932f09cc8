using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Models
{

#pragma warning disable // Disable all warnings

    /// <summary>
    /// DraftResponse Model
    /// </summary>
    public partial class DraftResponse
    {
        /// <summary>
        /// Property `body`
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// Property `contentType`
        /// </summary>
        [JsonProperty("contentType")]
        public string ContentType { get; set; }

        /// <summary>
        /// Property `created`
        /// </summary>
        [JsonProperty("created")]
        public System.DateTimeOffset Created { get; set; }

        /// <summary>
        /// Property `creatorType`
        /// </summary>
        [JsonProperty("creatorType")]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EDraftCreatorType CreatorType { get; set; }

        /// <summary>
        /// Property `draftType`
        /// </summary>
        [JsonProperty("draftType")]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EDraftType DraftType { get; set; }

        /// <summary>
        /// Property `files`
        /// </summary>
        [JsonProperty("files")]
        public System.Collections.Generic.ICollection<FileOutResponse> Files { get; set; }

        /// <summary>
        /// Property `documentIds`
        /// </summary>
        [JsonProperty("documentIds", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> DocumentIds { get; set; }

        /// <summary>
        /// Property `id`
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Property `messageDefinitionId`
        /// </summary>
        [JsonProperty("messageDefinitionId", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageDefinitionId { get; set; }

        /// <summary>
        /// Property `modified`
        /// </summary>
        [JsonProperty("modified")]
        public System.DateTimeOffset Modified { get; set; }

        /// <summary>
        /// Property `quote`
        /// </summary>
        [JsonProperty("quote", NullValueHandling = NullValueHandling.Ignore)]
        public DraftQuoteResponse Quote { get; set; }

        /// <summary>
        /// Property `recipients`
        /// </summary>
        [JsonProperty("recipients")]
        public System.Collections.Generic.ICollection<Recipient> Recipients { get; set; }

        /// <summary>
        /// Property `readOnlyToRecipient`
        /// </summary>
        [JsonProperty("readOnlyToRecipient")]
        public bool ReadOnlyToRecipient { get; set; }

        /// <summary>
        /// Property `subject`
        /// </summary>
        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }

        /// <summary>
        /// Property `scheduledExpiration`
        /// </summary>
        [JsonProperty("scheduledExpiration", NullValueHandling = NullValueHandling.Ignore)]
        public ScheduledExpirationDraft ScheduledExpiration { get; set; }

        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // This checks every Required property in the order declared and returns false at the
            // first failure. Subject, DocumentIds, MessageDefinitionId, Quote and
            // ScheduledExpiration are not checked here, even though each has a validator. Created,
            // Modified, CreatorType, DraftType and ReadOnlyToRecipient are value types, so they
            // always hold a value even when the JSON omitted them.
            return Body_Validator.Validate(Body)
                && ContentType_Validator.Validate(ContentType)
                && Created_Validator.Validate(Created)
                && CreatorType_Validator.Validate(CreatorType)
                && DraftType_Validator.Validate(DraftType)
                && Files_Validator.Validate(Files)
                && Id_Validator.Validate(Id)
                && Modified_Validator.Validate(Modified)
                && Recipients_Validator.Validate(Recipients)
                && ReadOnlyToRecipient_Validator.Validate(ReadOnlyToRecipient);
        }

        /// <summary>
        /// Metadata for property `body`
        /// </summary>
        public static Base.ValidatorString Body_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        true
        );

        /// <summary>
        /// Metadata for property `contentType`
        /// </summary>
        public static Base.ValidatorString ContentType_Validator = new Base.ValidatorString(
        null,
        null,
        @"^(text/(plain|html))|(application/melvimex-special\+json)$",
        true
        );

        /// <summary>
        /// Metadata for property `created`
        /// </summary>
        public static Base.ValidatorBase Created_Validator = new Base.ValidatorBase(
        true
        );

        /// <summary>
        /// Metadata for property `creatorType`
        /// </summary>
        public static Base.ValidatorBase CreatorType_Validator = new Base.ValidatorBase(
        true
        );

        /// <summary>
        /// Metadata for property `draftType`
        /// </summary>
        public static Base.ValidatorBase DraftType_Validator = new Base.ValidatorBase(
        true
        );

        /// <summary>
        /// Metadata for property `files`
        /// </summary>
        public static Base.ValidatorArray Files_Validator = new Base.ValidatorArray(
        null,
        null,
        false,
        true
        );

        /// <summary>
        /// Metadata for property `documentIds`
        /// </summary>
        public static Base.ValidatorArray DocumentIds_Validator = new Base.ValidatorArray(
        null,
        0,
        false,
        false
        );

        /// <summary>
        /// Metadata for property `id`
        /// </summary>
        public static Base.ValidatorString Id_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        true
        );

        /// <summary>
        /// Metadata for property `messageDefinitionId`
        /// </summary>
        public static Base.ValidatorString MessageDefinitionId_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        false
        );

        /// <summary>
        /// Metadata for property `modified`
        /// </summary>
        public static Base.ValidatorBase Modified_Validator = new Base.ValidatorBase(
        true
        );

        /// <summary>
        /// Metadata for property `quote`
        /// </summary>
        public static Base.ValidatorBase Quote_Validator = new Base.ValidatorBase(
        false
        );

        /// <summary>
        /// Metadata for property `recipients`
        /// </summary>
        public static Base.ValidatorArray Recipients_Validator = new Base.ValidatorArray(
        null,
        null,
        false,
        true
        );

        /// <summary>
        /// Metadata for property `readOnlyToRecipient`
        /// </summary>
        public static Base.ValidatorBase ReadOnlyToRecipient_Validator = new Base.ValidatorBase(
        true
        );

        /// <summary>
        /// Metadata for property `subject`
        /// </summary>
        public static Base.ValidatorString Subject_Validator = new Base.ValidatorString(
        255,
        0,
        null,
        false
        );
        
        /// <summary>
        /// Metadata for property `scheduledExpiration`
        /// </summary>
        public static Base.ValidatorBase ScheduledExpiration_Validator = new Base.ValidatorBase(
        false
        );
    }
}
