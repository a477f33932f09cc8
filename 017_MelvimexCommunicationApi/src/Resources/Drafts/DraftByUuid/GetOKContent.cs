/*
 * Typed body of a 200 reply to the draft GET, filled by GetResponse through ReadAsAsync, so each
 * JsonProperty name maps a wire field to a property. Each property sits next to a static
 * validator, and Validate runs a chain of them that returns false at the first failing check.
 * Callers invoke Validate themselves on a parsed object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Drafts.DraftByUuid {
    public class GetOKContent : ResponseContent {
        [JsonProperty("body")]
        public string Body { get; set; }
        /// <summary>
        /// Validators are public static mutable fields shared by every instance; assigning a new
        /// one changes validation for all objects of this type.
        /// </summary>
        public static ValidatorString Body_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("contentType")]
        public string ContentType { get; set; }
        /// <summary>
        /// The regex handed to the validator is written to admit text/plain, text/html and one
        /// vendor JSON type.
        /// </summary>
        public static ValidatorString ContentType_Validator = new ValidatorString(null, null, @"^(text/(plain|html))|(application/melvimex-special\+json)$", true);
        /// <summary>
        /// DateTimeOffset is a value type, so if "created" is missing from the JSON the property
        /// keeps default(DateTimeOffset) rather than null.
        /// </summary>
        [JsonProperty("created")]
        public DateTimeOffset Created { get; set; }
        public static ValidatorBase Created_Validator = new ValidatorBase(true);
        [JsonProperty("creatorType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDraftCreatorType CreatorType { get; set; }
        public static ValidatorBase CreatorType_Validator = new ValidatorBase(true);
        [JsonProperty("draftType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDraftType DraftType { get; set; }
        public static ValidatorBase DraftType_Validator = new ValidatorBase(true);
        /// <summary>
        /// No null handling is set, so a JSON null for "files" leaves Files null.
        /// </summary>
        [JsonProperty("files")]
        public ICollection<FileOutResponse> Files { get; set; }
        public static ValidatorArray Files_Validator = new ValidatorArray(null, null, false, true);
        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET skip a JSON null here, leaving the property at
        /// its current value, which is null on a new object.
        /// </summary>
        [JsonProperty("documentIds", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> DocumentIds { get; set; }
        public static ValidatorArray DocumentIds_Validator = new ValidatorArray(null, 0, true, false);
        [JsonProperty("id")]
        public string Id { get; set; }
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("messageDefinitionId", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageDefinitionId { get; set; }
        public static ValidatorString MessageDefinitionId_Validator = new ValidatorString(null, null, null, false);
        [JsonProperty("modified")]
        public DateTimeOffset Modified { get; set; }
        public static ValidatorBase Modified_Validator = new ValidatorBase(true);
        [JsonProperty("quote", NullValueHandling = NullValueHandling.Ignore)]
        public DraftQuoteResponse Quote { get; set; }
        public static ValidatorBase Quote_Validator = new ValidatorBase(false);
        [JsonProperty("recipients")]
        public ICollection<Recipient> Recipients { get; set; }
        public static ValidatorArray Recipients_Validator = new ValidatorArray(null, null, false, true);
        /// <summary>
        /// If "readOnlyToRecipient" is absent the property stays false.
        /// </summary>
        [JsonProperty("readOnlyToRecipient")]
        public bool ReadOnlyToRecipient { get; set; }
        public static ValidatorBase ReadOnlyToRecipient_Validator = new ValidatorBase(true);
        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }
        public static ValidatorString Subject_Validator = new ValidatorString(255, 0, null, false);
        [JsonProperty("scheduledExpiration", NullValueHandling = NullValueHandling.Ignore)]
        public ScheduledExpirationDraft ScheduledExpiration { get; set; }
        public static ValidatorBase ScheduledExpiration_Validator = new ValidatorBase(false);

        /// <summary>
        /// Checks the listed fields left to right joined by &amp;&amp;; evaluation stops at the
        /// first false, so a false result does not say which field failed.
        /// </summary>
        public bool Validate() {
            return Body_Validator.Validate(Body) &&
                ContentType_Validator.Validate(ContentType) &&
                Created_Validator.Validate(Created) &&
                CreatorType_Validator.Validate(CreatorType) &&
                DraftType_Validator.Validate(DraftType) &&
                Files_Validator.Validate(Files) &&
                Id_Validator.Validate(Id) &&
                Modified_Validator.Validate(Modified) &&
                Recipients_Validator.Validate(Recipients) &&
                ReadOnlyToRecipient_Validator.Validate(ReadOnlyToRecipient);
        }
    }
}
