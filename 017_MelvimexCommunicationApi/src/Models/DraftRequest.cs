using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Communication.Api.Models
{
#pragma warning disable // Disable all warnings


    /// <summary>
    /// DraftRequest Model
    /// </summary>
    public partial class DraftRequest
    {
        /// <summary>
        /// Property `id`
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Property `body`
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// Property `contentType`
        /// </summary>
        [JsonProperty("contentType", NullValueHandling = NullValueHandling.Ignore)]
        public string ContentType { get; set; }

        /// <summary>
        /// Property `creatorType`
        /// </summary>
        [JsonProperty("creatorType")]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EDraftCreatorType CreatorType { get; set; }

        /// <summary>
        /// Property `draftCorrelationId`
        /// </summary>
        [JsonProperty("draftCorrelationId", NullValueHandling = NullValueHandling.Ignore)]
        public string DraftCorrelationId { get; set; }

        /// <summary>
        /// Property `draftType`
        /// </summary>
        [JsonProperty("draftType", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public EDraftType? DraftType { get; set; }

        /// <summary>
        /// Property `files`
        /// </summary>
        [JsonProperty("files")]
        public System.Collections.Generic.ICollection<string> Files { get; set; }

        /// <summary>
        /// Property `documentIds`
        /// </summary>
        [JsonProperty("documentIds", NullValueHandling = NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> DocumentIds { get; set; }

        /// <summary>
        /// Property `emailProperties`
        /// </summary>
        [JsonProperty("emailProperties", NullValueHandling = NullValueHandling.Ignore)]
        public EmailProperties EmailProperties { get; set; }

        /// <summary>
        /// Property `messageDefinitionId`
        /// </summary>
        [JsonProperty("messageDefinitionId", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageDefinitionId { get; set; }

        /// <summary>
        /// Property `quote`
        /// </summary>
        [JsonProperty("quote", NullValueHandling = NullValueHandling.Ignore)]
        public QuoteRequest Quote { get; set; }

        /// <summary>
        /// Property `recipients`
        /// </summary>
        [JsonProperty("recipients")]
        public System.Collections.Generic.ICollection<Recipient> Recipients { get; set; }

        /// <summary>
        /// Property `subject`
        /// </summary>
        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }

        /// <summary>
        /// Property `userClassifications`
        /// </summary>
        [JsonProperty("userClassifications", NullValueHandling = NullValueHandling.Ignore)]
        public EntityUserClassifications UserClassifications { get; set; }

        /// <summary>
        /// Property `scheduledExpiration`
        /// </summary>
        [JsonProperty("scheduledExpiration", NullValueHandling = NullValueHandling.Ignore)]
        public ScheduledExpirationDraft ScheduledExpiration { get; set; }

        /// <summary>
        /// Properties not described by the model
        /// </summary>
        [JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }

        /// <summary>
        /// Newtonsoft.Json collects every JSON member that matches no mapped property into this
        /// private dictionary; it stays private so that callers only ever touch the public copy.
        /// </summary>
        [JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// Runs once Newtonsoft.Json has finished populating the object, which is the point at
        /// which unmapped members are available.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // When the JSON had no unmapped members this stays null, and AdditionalProperties
            // keeps whatever value it held before.
            if (_additionalProperties != null)
            {
                // A shallow copy, so adding or removing keys on the public dictionary does not
                // alter the captured one, but nested values are still shared.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Runs before Newtonsoft.Json writes the object, so any edits callers made to
        /// AdditionalProperties are written back out as top-level JSON members.
        /// </summary>
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // If AdditionalProperties is null, the private dictionary is left as it is, and
            // members captured earlier are written out again.
            if (AdditionalProperties != null)
            {
                // If a key here matches a mapped property name, the JSON would contain that member
                // twice.
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Validates metadata and constraints of all properties
        /// </summary>
        public bool Validate()
        {
            // Only the four properties marked Required are checked, and the && stops at the first
            // one that fails. Subject length, the ContentType pattern and the Files item limit of
            // 50 are validator settings that this call checks only if ValidatorArray applies its
            // limits itself; the other validators here are metadata and are never invoked.
            return Body_Validator.Validate(Body)
                && CreatorType_Validator.Validate(CreatorType)
                && Files_Validator.Validate(Files)
                && Recipients_Validator.Validate(Recipients);
        }

        /// <summary>
        /// Metadata for property `id`
        /// </summary>
        public static Base.ValidatorString Id_Validator = new Base.ValidatorString(
        null,
        null,
        null,
        false
        );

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
        false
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
        false
        );

        /// <summary>
        /// Metadata for property `files`
        /// </summary>
        public static Base.ValidatorArray Files_Validator = new Base.ValidatorArray(
        50,
        0,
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
        /// Metadata for property `emailProperties`
        /// </summary>
        public static Base.ValidatorBase EmailProperties_Validator = new Base.ValidatorBase(
        false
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
        0,
        false,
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
        /// Metadata for property `userClassifications`
        /// </summary>
        public static Base.ValidatorBase UserClassifications_Validator = new Base.ValidatorBase(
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
