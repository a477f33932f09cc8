/*
 * A JSON model of a suggested contact: a required email address plus an optional name, phone
 * number, access code and hint. The optional properties are left out of the output when null.
 * Validate checks only the email address.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// VerificationSuggestion
    /// </summary>
    public class VerificationSuggestion  {
        [JsonProperty("emailAddress")]
        public string EmailAddress {get; set;}

        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName {get; set;}

        [JsonProperty("phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber {get; set;}

        [JsonProperty("accessCode", NullValueHandling = NullValueHandling.Ignore)]
        public string AccessCode {get; set;}

        [JsonProperty("accessCodeHint", NullValueHandling = NullValueHandling.Ignore)]
        public string AccessCodeHint {get; set;}


        public static ValidatorString EmailAddress_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
        /// <summary>
        /// FullName, AccessCode and AccessCodeHint share 255 and 1 as their first two arguments;
        /// PhoneNumber has null in place of the 1.
        /// </summary>
        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, false);
        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, null, null, false);
        public static ValidatorString AccessCode_Validator = new ValidatorString(255, 1, null, false);
        public static ValidatorString AccessCodeHint_Validator = new ValidatorString(255, 1, null, false);

        /// <summary>
        /// Passes whenever the email check passes, whatever the four optional properties hold.
        /// </summary>
        public bool Validate() {
            if (!EmailAddress_Validator.Validate(EmailAddress)) { return false; }
            return true;
        }

    }
}
