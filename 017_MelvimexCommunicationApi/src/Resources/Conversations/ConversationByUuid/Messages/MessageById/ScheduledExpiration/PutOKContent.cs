namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration
{
    #region Imports

    using Newtonsoft.Json;
    using System;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;

    #endregion Imports

    /// <summary>
    /// Response content wrapper for content from resource Put
    /// </summary>
    public class PutOKContent : ResponseContent
    {
        /// <summary>
        /// Required member; the tolerant converter is used so that an enum value this client does
        /// not know does not break parsing.
        /// </summary>
        public static ValidatorBase Action_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or sets Action
        /// </summary>
        [JsonProperty("action")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EMessageExpirationAction Action { get; set; }

        /// <summary>
        /// ExpiresAt is a non-nullable DateTimeOffset, so if it is missing it reads as the default
        /// value and still passes the required check.
        /// </summary>
        public static ValidatorBase ExpiresAt_Validator = new ValidatorBase(true);

        /// <summary>
        /// Gets or sets ExpiresAt
        /// </summary>
        [JsonProperty("expiresAt")]
        public DateTimeOffset ExpiresAt { get; set; }

        /// <summary>
        /// Validates all properties of this content
        /// </summary>
        /// <returns>Returns true if valid, false when invalid</returns>
        public bool Validate()
        {
            // Both members are required and checked in order; the first failure ends the check.
            return Action_Validator.Validate(this.Action) && ExpiresAt_Validator.Validate(this.ExpiresAt);
        }
    }
}
