/*
 * Records who requested a conversation and when, as read from JSON; Validate checks the requester
 * string against an email pattern and then checks the timestamp.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using System;
    using Newtonsoft.Json.Linq;

    /// <summary>Audit data of a conversation request.</summary>
    public class ConversationAuditData 
    {
        [JsonProperty("requesterAccount")]
        public string RequesterAccount { get; set; }

        /// <summary>
        /// A DateTimeOffset value type: if "requestedAt" is absent it stays
        /// default(DateTimeOffset), and its validator receives that value boxed, never null.
        /// </summary>
        [JsonProperty("requestedAt")]
        public DateTimeOffset RequestedAt { get; set; }

        #region Validators
        public static ValidatorString RequesterAccount_Validator = new ValidatorString(255, null, @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", true);

        public static ValidatorBase RequestedAt_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            return RequesterAccount_Validator.Validate(RequesterAccount) && RequestedAt_Validator.Validate(RequestedAt);
        }
        #endregion
    }
}
#pragma warning restore 1591
