namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById
{
    #region Imports

    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;

    #endregion Imports

    /// <summary>
    /// Response content wrapper for content from resource Get
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Optional members use a validator with false and are left out of Validate.
        /// </summary>
        public static ValidatorBase BatchDownload_Validator = new ValidatorBase(false);

        /// <summary>
        /// Only present when sent in scope of an outbox batch.
        /// </summary>
        [JsonProperty("batchDownload", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean? BatchDownload { get; set; }

        public static ValidatorBase Bcc_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or sets Bcc
        /// </summary>
        [JsonProperty("bcc")]
        public Boolean Bcc { get; set; }

        public static ValidatorString Body_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Gets or sets Body
        /// </summary>
        [JsonProperty("body", NullValueHandling = NullValueHandling.Ignore)]
        public String Body { get; set; }

        /// <summary>
        /// Because of the grouping, the anchors bind to the alternatives separately: "^(text/...)"
        /// and "(application/...)$". A value that only starts with text/plain or text/html
        /// therefore passes.
        /// </summary>
        public static ValidatorString ContentType_Validator = new ValidatorString(null, null, @"^(text/(plain|html))|(application/melvimex-special\+json)$", true);

        /// <summary>
        /// Gets or sets ContentType
        /// </summary>
        [JsonProperty("contentType")]
        public String ContentType { get; set; }

        public static ValidatorBase Created_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or sets Created
        /// </summary>
        [JsonProperty("created")]
        public DateTimeOffset Created { get; set; }

        public static ValidatorArray Files_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Gets or sets Files
        /// </summary>
        [JsonProperty("files")]
        public ICollection<FileInResponse> Files { get; set; }

        /// <summary>
        /// The number validators on the long members have no minimum or maximum.
        /// </summary>
        public static ValidatorNumber Id_Validator = new ValidatorNumber(null, null, false, null, false, true);

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Members marked with NullValueHandling.Ignore are the optional ones; their validators
        /// take false and Validate skips them.
        /// </summary>
        public static ValidatorBase MessageDefinition_Validator = new ValidatorBase(false);

        /// <summary>
        /// Gets or sets MessageDefinition
        /// </summary>
        [JsonProperty("messageDefinition", NullValueHandling = NullValueHandling.Ignore)]
        public MessageDefinition MessageDefinition { get; set; }

        /// <summary>
        /// OpenedBy, SoftBouncedBy and HardBouncedBy are non-nullable longs, so a missing JSON
        /// value reads as 0 and still passes the required check.
        /// </summary>
        public static ValidatorNumber OpenedBy_Validator = new ValidatorNumber(null, null, false, null, false, true);

        /// <summary>
        /// Gets or sets OpenedBy
        /// </summary>
        [JsonProperty("opened_by")]
        public long OpenedBy { get; set; }

        public static ValidatorBase Participant_Validator = new ValidatorBase(false);

        /// <summary>
        /// Gets or sets Participant
        /// </summary>
        [JsonProperty("participant", NullValueHandling = NullValueHandling.Ignore)]
        public Participant Participant { get; set; }

        public static ValidatorBase Quoted_Validator = new ValidatorBase(false);

        /// <summary>
        /// Gets or sets Quoted
        /// </summary>
        [JsonProperty("quoted", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Quoted { get; set; }

        public static ValidatorNumber SoftBouncedBy_Validator = new ValidatorNumber(null, null, false, null, false, true);

        /// <summary>
        /// Gets or sets SoftBouncedBy
        /// </summary>
        [JsonProperty("softBouncedBy")]
        public long SoftBouncedBy { get; set; }

        public static ValidatorNumber HardBouncedBy_Validator = new ValidatorNumber(null, null, false, null, false, true);

        /// <summary>
        /// Gets or sets HardBouncedBy
        /// </summary>
        [JsonProperty("hardBouncedBy")]
        public long HardBouncedBy { get; set; }

        public static ValidatorBase Quote_Validator = new ValidatorBase(false);

        /// <summary>
        /// Gets or sets Quote
        /// </summary>
        [JsonProperty("quote", NullValueHandling = NullValueHandling.Ignore)]
        public QuoteResponse Quote { get; set; }

        public static ValidatorBase Revoked_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or sets Revoked
        /// </summary>
        [JsonProperty("revoked")]
        public Boolean Revoked { get; set; }

        public static ValidatorBase Deleted_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or sets Deleted
        /// </summary>
        [JsonProperty("deleted")]
        public Boolean Deleted { get; set; }

        /// <summary>
        /// The sender must be at most 255 characters, shaped as local-part@domain with at least one
        /// dot in the domain; Unicode letters are allowed in both parts.
        /// </summary>
        public static ValidatorString Sender_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);

        /// <summary>
        /// Gets or sets Sender
        /// </summary>
        [JsonProperty("sender")]
        public String Sender { get; set; }

        public static ValidatorBase SentByDelegate_Validator = new ValidatorBase(false);

        /// <summary>
        /// Gets or sets SentByDelegate
        /// </summary>
        [JsonProperty("sentByDelegate", NullValueHandling = NullValueHandling.Ignore)]
        public Participant SentByDelegate { get; set; }

        public static ValidatorBase ScheduledExpiration_Validator = new ValidatorBase(false);

        /// <summary>
        /// Gets or sets ScheduledExpiration
        /// </summary>
        [JsonProperty("scheduledExpiration", NullValueHandling = NullValueHandling.Ignore)]
        public ScheduledExpirationResponse ScheduledExpiration { get; set; }

        /// <summary>
        /// Validates all properties of this content
        /// </summary>
        /// <returns>Returns true if valid, false when invalid</returns>
        public bool Validate()
        {
            // Only the required members are checked, in this order; the first failure ends the
            // check.
            return Bcc_Validator.Validate(this.Bcc) && ContentType_Validator.Validate(this.ContentType) && Created_Validator.Validate(this.Created) && Files_Validator.Validate(this.Files) && Id_Validator.Validate(this.Id) && OpenedBy_Validator.Validate(this.OpenedBy) && SoftBouncedBy_Validator.Validate(this.SoftBouncedBy) && HardBouncedBy_Validator.Validate(this.HardBouncedBy) && Revoked_Validator.Validate(this.Revoked) && Deleted_Validator.Validate(this.Deleted) && Sender_Validator.Validate(this.Sender);
        }
    }

    /// <summary>
    /// Response wrapper for response from resource Get
    /// </summary>
    public class GetResponse : Response
    {
        /// <summary>
        /// Caches the parsed body because the raw content can only be consumed once.
        /// </summary>
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (this.StatusCode)
                {
                    // Only a 200 OK is parsed; for other statuses ContentOK returns null.
                    case HttpStatusCode.OK: _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Gets content if this response is OK
        /// </summary>
        public virtual GetOKContent ContentOK => this.Content as GetOKContent;
    }
}
