/*
 * Body of the draft PUT, serialized by JsonMediaTypeFormatter (Json.NET) in
 * DraftByUuidResourceType.Put. Properties marked NullValueHandling.Ignore are left out of the JSON
 * when null, while Body, CreatorType, Files and Recipients are always written, as null when unset.
 * Unknown JSON properties survive a round trip through two serialization callbacks that copy
 * between a public dictionary and a private extension-data dictionary. Put consults Validate only
 * when the client has a validation callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Drafts.DraftByUuid {
    public class PutRequestParameter {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty("body")]
        public string Body { get; set; }
        public static ValidatorString Body_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("contentType", NullValueHandling = NullValueHandling.Ignore)]
        public string ContentType { get; set; }
        public static ValidatorString ContentType_Validator = new ValidatorString(null, null, @"^(text/(plain|html))|(application/melvimex-special\+json)$", false);
        /// <summary>
        /// CreatorType is a non-nullable enum, so an unset value is still sent, as its default
        /// (zero) value.
        /// </summary>
        [JsonProperty("creatorType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDraftCreatorType CreatorType { get; set; }
        public static ValidatorBase CreatorType_Validator = new ValidatorBase(true);
        /// <summary>
        /// Nullable, so leaving DraftType null drops "draftType" from the body.
        /// </summary>
        [JsonProperty("draftType", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDraftType? DraftType { get; set; }
        public static ValidatorBase DraftType_Validator = new ValidatorBase(false);
        /// <summary>
        /// Files here are plain strings, not the FileOutResponse objects returned in replies.
        /// </summary>
        [JsonProperty("files")]
        public ICollection<string> Files { get; set; }
        public static ValidatorArray Files_Validator = new ValidatorArray(50, 0, true, true);
        [JsonProperty("documentIds", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> DocumentIds { get; set; }
        public static ValidatorArray DocumentIds_Validator = new ValidatorArray(null, 0, true, false);
        [JsonProperty("emailProperties", NullValueHandling = NullValueHandling.Ignore)]
        public EmailProperties EmailProperties { get; set; }
        public static ValidatorBase EmailProperties_Validator = new ValidatorBase(false);
        [JsonProperty("messageDefinitionId", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageDefinitionId { get; set; }
        public static ValidatorString MessageDefinitionId_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty("quote", NullValueHandling = NullValueHandling.Ignore)]
        public QuoteRequest Quote { get; set; }
        public static ValidatorBase Quote_Validator = new ValidatorBase(false);
        /// <summary>
        /// No null handling is set, so a null Recipients is sent as "recipients": null.
        /// </summary>
        [JsonProperty("recipients")]
        public ICollection<Recipient> Recipients { get; set; }
        public static ValidatorArray Recipients_Validator = new ValidatorArray(null, 0, true, true);
        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }
        public static ValidatorString Subject_Validator = new ValidatorString(255, 0, null, false);
        [JsonProperty("userClassifications", NullValueHandling = NullValueHandling.Ignore)]
        public EntityUserClassifications UserClassifications { get; set; }
        public static ValidatorBase UserClassifications_Validator = new ValidatorBase(false);
        [JsonProperty("scheduledExpiration", NullValueHandling = NullValueHandling.Ignore)]
        public ScheduledExpirationDraft ScheduledExpiration { get; set; }
        public static ValidatorBase ScheduledExpiration_Validator = new ValidatorBase(false);
        /// <summary>
        /// Public copy of the extra JSON properties; JsonIgnore keeps it from being written as a
        /// property named "AdditionalProperties".
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        /// <summary>
        /// Json.NET fills this private dictionary with JSON properties that match no member and
        /// writes its entries back as top-level properties.
        /// </summary>
        [JsonExtensionData]
        Dictionary<string, object> _additionalProperties { get; set; }
        [OnDeserialized]
        void OnDeserialized(StreamingContext context) {
            // Copies into a new dictionary so the public one is separate from the one Json.NET
            // filled; the values themselves are shared, not cloned.
            if (_additionalProperties != null) {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        [OnSerializing]
        void OnSerializing(StreamingContext context) {
            // Runs before writing, so AdditionalProperties {"x": 1} ends up as "x": 1 beside the
            // declared fields; if AdditionalProperties is null the private dictionary is left
            // unchanged.
            if (AdditionalProperties != null) {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Only four fields are checked, joined by &amp;&amp; so the first failure stops the chain.
        /// </summary>
        public bool Validate() {
            return Body_Validator.Validate(Body) &&
                CreatorType_Validator.Validate(CreatorType) &&
                Files_Validator.Validate(Files) &&
                Recipients_Validator.Validate(Recipients);
        }
    }
}
