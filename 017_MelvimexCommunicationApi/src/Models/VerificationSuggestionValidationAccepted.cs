/*
 * Data for an accepted verification suggestion, serialized to and from JSON with camel-case names.
 * Email address and line number are always written, while the optional fields are omitted when
 * null. Static validators hold per-field rules shared by every instance, and Validate checks the
 * email address and line number.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class VerificationSuggestionValidationAccepted
    {
        #region "Req Values"
        /// <summary>
        /// Email
        /// </summary>
        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }
        /// <summary>
        /// Line number
        /// </summary>
        [JsonProperty(PropertyName = "lineNumber")]
        public long LineNumber { get; set; }
        #endregion //Req Values

        #region "Non Req Values"
        /// <summary>
        /// Access code
        /// </summary>
        [JsonProperty(PropertyName = "accessCode", NullValueHandling = NullValueHandling.Ignore)]
        public string AccessCode { get; set; }
        /// <summary>
        /// Access code hint
        /// </summary>
        [JsonProperty(PropertyName = "accessCodeHint", NullValueHandling = NullValueHandling.Ignore)]
        public string AccessCodeHint { get; set; }
        /// <summary>
        /// Phone number
        /// </summary>
        [JsonProperty(PropertyName = "phoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Full name
        /// </summary>
        [JsonProperty(PropertyName = "fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }
        #endregion //Non Req Values
        #region "Validation"
        /// <summary>
        /// Optional, 1 to 255 characters; null passes, while an empty string fails the minimum of
        /// 1.
        /// </summary>
        public static ValidatorString AccessCode_Validator    = new ValidatorString(255, 1, default, false);
        public static ValidatorString AccessCodeHint_Validator   = new ValidatorString(255, 1, default, false);
        public static ValidatorString EmailAddress_Validator = new ValidatorString(255, default, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        public static ValidatorString PhoneNumber_Validator   = new ValidatorString(255, default, default, false);
        public static ValidatorString FullName_Validator    = new ValidatorString(255, 1, default, false);
        /// <summary>
        /// No step or bounds are set, so any line number passes.
        /// </summary>
        public static ValidatorNumber LineNumber_Validator    = new ValidatorNumber(default, default, false, default, false, true);
        public bool Validate()
        {
            bool validation = true;
            // Each step keeps a false result once set, and && skips later validators after a
            // failure.
            validation = validation && EmailAddress_Validator.Validate(EmailAddress);
            validation = validation && LineNumber_Validator.Validate(LineNumber);
            return validation;
        }
        #endregion //Validation
    }
}
