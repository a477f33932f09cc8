/*
 * Data for a rejected verification suggestion, serialized to and from JSON with camel-case names,
 * including flags telling whether the email address and phone number formats were valid. Only the
 * access code hint is omitted from output when null; the other fields are written even if null.
 * Validate runs the static field validators in sequence and stops at the first failure.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class VerificationSuggestionValidationRejected
    {
        #region "All Values"
        /// <summary>
        /// Access code
        /// </summary>
        [JsonProperty(PropertyName = "accessCode")]
        public string AccessCode { get; set; }
        /// <summary>
        /// Access code hint
        /// </summary>
        [JsonProperty(PropertyName = "accessCodeHint", NullValueHandling = NullValueHandling.Ignore)]
        public string AccessCodeHint { get; set; }
        /// <summary>
        /// Email
        /// </summary>
        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }
        /// <summary>
        /// Whether email address format is valid
        /// </summary>
        [JsonProperty(PropertyName = "emailAddressValid")]
        public bool EmailAddressValid { get; set; }
        /// <summary>
        /// Full name
        /// </summary>
        [JsonProperty(PropertyName = "fullName")]
        public string FullName { get; set; }
        /// <summary>
        /// Line number
        /// </summary>
        [JsonProperty(PropertyName = "lineNumber")]
        public long LineNumber { get; set; }
        /// <summary>
        /// Phone number
        /// </summary>
        [JsonProperty(PropertyName = "phoneNumber")]
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Whether phone number format is valid
        /// </summary>
        [JsonProperty(PropertyName = "phoneNumberValid")]
        public bool PhoneNumberValid { get; set; }
        #endregion //All Values
        #region "Validation"
        /// <summary>
        /// Required access code of 1 to 255 characters, so null and empty strings both fail.
        /// </summary>
        public static ValidatorString AccessCode_Validator  = new ValidatorString(255, 1, default, true);
        public static ValidatorString AccessCodeHint_Validator  = new ValidatorString(255, 1, default, false);
        /// <summary>
        /// Same rules as in VerificationSuggestionValidationAccepted: the address must match the
        /// pattern and stay within 255 characters, whatever EmailAddressValid says.
        /// </summary>
        public static ValidatorString EmailAddress_Validator = new ValidatorString(255, default, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        /// <summary>
        /// A bool is boxed when passed as object and is never null, so this check passes for both
        /// true and false; the same holds for PhoneNumberValid.
        /// </summary>
        public static ValidatorBase EmailAddressValid_Validator  = new ValidatorBase(true);
        public static ValidatorString FullName_Validator  = new ValidatorString(255, 1, default, true);
        /// <summary>
        /// No bounds are set, so any line number passes.
        /// </summary>
        public static ValidatorNumber LineNumber_Validator  = new ValidatorNumber(default, default, false, default, false, true);
        /// <summary>
        /// Required with no minimum or pattern: null fails, but an empty string passes.
        /// </summary>
        public static ValidatorString PhoneNumber_Validator = new ValidatorString(255, default, default, true);
        public static ValidatorBase PhoneNumberValid_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            bool validation = true;
            // Each step keeps a false result, and && skips later validators once one fails.
            validation = validation && AccessCode_Validator.Validate(AccessCode);
            validation = validation && EmailAddress_Validator.Validate(EmailAddress);
            validation = validation && EmailAddressValid_Validator.Validate(EmailAddressValid);
            validation = validation && FullName_Validator.Validate(FullName);
            validation = validation && LineNumber_Validator.Validate(LineNumber);
            validation = validation && PhoneNumber_Validator.Validate(PhoneNumber);
            validation = validation && PhoneNumberValid_Validator.Validate(PhoneNumberValid);
            return validation;
        }
        #endregion //Validation
    }
}
