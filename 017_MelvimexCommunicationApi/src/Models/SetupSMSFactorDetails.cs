/*
 * A JSON model of a setup status, an optional id and a phone number, with static per-property
 * validators and a Validate method that runs some of those checks in order and stops at the first
 * failure.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// SetupSMSFactorDetails
    /// </summary>
    public class SetupSMSFactorDetails  {
        [JsonProperty("status")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ESetupStatus Status {get; set;}

        /// <summary>
        /// Only this property is left out of the JSON output when null, and Validate does not check
        /// it, so an instance without an id still passes.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id {get; set;}

        [JsonProperty("phonenumber")]
        public string Phonenumber {get; set;}


        public static ValidatorBase Status_Validator = new ValidatorBase(true);

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString Phonenumber_Validator = new ValidatorString(255, null, null, true);

        /// <summary>
        /// Returns false at the first failing check, with Status checked before Phonenumber. The
        /// properties checked are the ones whose validator is built with true as its last argument.
        /// </summary>
        public bool Validate() {
            if (!Status_Validator.Validate(Status)) { return false; }
            if (!Phonenumber_Validator.Validate(Phonenumber)) { return false; }
            return true;
        }

    }
}
