/*
 * Carries a JSON record with an active-since and active-until timestamp pair, a message count and
 * two optional recovery fields, and Validate checks the three non-optional values. The optional
 * fields are nullable and marked NullValueHandling.Ignore, so Newtonsoft.Json leaves them out of
 * the output when they are null.
 */
using System;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityInaccessible
    {
        /// <summary>
        /// DateTimeOffset is a value type, so a missing "activeSince" leaves
        /// default(DateTimeOffset) here, not null.
        /// </summary>
        [JsonProperty("activeSince")]
        public DateTimeOffset ActiveSince {get; set;}

        [JsonProperty("activeUntil")]
        public DateTimeOffset ActiveUntil {get; set;}

        [JsonProperty("messageCount")]
        public long MessageCount {get; set;}

        [JsonProperty("recovered", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Recovered {get; set;}

        [JsonProperty("recoverySent", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? RecoverySent {get; set;}

        public static ValidatorBase ActiveSince_Validator = new ValidatorBase(true);

        public static ValidatorBase ActiveUntil_Validator = new ValidatorBase(true);

        public static ValidatorNumber MessageCount_Validator = new ValidatorNumber(null, null, false, null, false, true);

        public static ValidatorBase Recovered_Validator = new ValidatorBase(false);

        public static ValidatorBase RecoverySent_Validator = new ValidatorBase(false);

        /// <summary>
        /// Runs, in order, only the validators built with a final true argument, and the first
        /// false result ends the chain.
        /// </summary>
        public bool Validate()
        {
            return ActiveSince_Validator.Validate(ActiveSince)
                && ActiveUntil_Validator.Validate(ActiveUntil)
                && MessageCount_Validator.Validate(MessageCount);
        }
    }
}
