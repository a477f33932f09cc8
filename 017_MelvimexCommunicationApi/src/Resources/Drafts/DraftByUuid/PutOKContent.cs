/*
 * Typed body of a 200 reply to the draft PUT, filled by PutResponse through ReadAsAsync. It has
 * the same fields, JSON names and validators as GetOKContent, field for field, so the two models
 * match only as long as they are edited together.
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
    public class PutOKContent : ResponseContent {
        [JsonProperty("body")]
        public string Body { get; set; }
        /// <summary>
        /// Each static validator is shared by all instances and can be reassigned, which changes
        /// how every PutOKContent validates.
        /// </summary>
        public static ValidatorString Body_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("contentType")]
        public string ContentType { get; set; }
        /// <summary>
        /// The pattern string targets text/plain, text/html and one vendor JSON type.
        /// </summary>
        public static ValidatorString ContentType_Validator = new ValidatorString(null, null, @"^(text/(plain|html))|(application/melvimex-special\+json)$", true);
        /// <summary>
        /// Created and Modified are DateTimeOffset, so an absent value yields
        /// default(DateTimeOffset), not null.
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
        /// Files holds FileOutResponse objects, unlike the plain strings the PUT request sends.
        /// </summary>
        [JsonProperty("files")]
        public ICollection<FileOutResponse> Files { get; set; }
        public static ValidatorArray Files_Validator = new ValidatorArray(null, null, false, true);
        /// <summary>
        /// DocumentIds, Quote, Subject, MessageDefinitionId and ScheduledExpiration use
        /// NullValueHandling.Ignore, so a JSON null leaves them null on a fresh object.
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
        /// <summary>
        /// Quote here is a DraftQuoteResponse, while the request sends a QuoteRequest.
        /// </summary>
        [JsonProperty("quote", NullValueHandling = NullValueHandling.Ignore)]
        public DraftQuoteResponse Quote { get; set; }
        public static ValidatorBase Quote_Validator = new ValidatorBase(false);
        [JsonProperty("recipients")]
        public ICollection<Recipient> Recipients { get; set; }
        public static ValidatorArray Recipients_Validator = new ValidatorArray(null, null, false, true);
        /// <summary>
        /// An absent readOnlyToRecipient leaves false.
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
        /// The ten checks run left to right and stop at the first false; only the combined result
        /// is returned.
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
