/*
 * A JSON model of a trusted device, holding its creation time, id and user-agent string. Validate
 * checks all three in order and stops at the first failure.
 */
using Newtonsoft.Json;
using System;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// TrustedDeviceEntity
    /// </summary>
    public class TrustedDeviceEntity  {
        /// <summary>
        /// DateTimeOffset is a value type, so a missing member leaves default(DateTimeOffset)
        /// rather than null.
        /// </summary>
        [JsonProperty("created")]
        public DateTimeOffset Created {get; set;}

        [JsonProperty("id")]
        public string Id {get; set;}

        /// <summary>
        /// Each property here is written even when null, and every validator is built with true as
        /// its last argument.
        /// </summary>
        [JsonProperty("userAgent")]
        public string UserAgent {get; set;}


        public static ValidatorBase Created_Validator = new ValidatorBase(true);
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString UserAgent_Validator = new ValidatorString(null, null, null, true);

        public bool Validate() {
            if (!Created_Validator.Validate(Created)) { return false; }
            if (!Id_Validator.Validate(Id)) { return false; }
            if (!UserAgent_Validator.Validate(UserAgent)) { return false; }
            return true;
        }
    }
}
