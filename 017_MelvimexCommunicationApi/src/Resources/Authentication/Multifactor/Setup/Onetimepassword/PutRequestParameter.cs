using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
{
    #region Usings

    #endregion

    /// <summary>
	/// Request of OnetimepasswordResourceType.Put
	/// </summary>
    public class PutRequestParameter
    {
        /// <returns>
		/// OTP type
		/// </returns>
		[JsonProperty("otpType"), JsonConverter(typeof(TolerantStringEnumConverter))]
        // Generation Path: #/paths/OnetimepasswordResourceType_Put/parameters/schema/otpType
		public EOTPType OtpType { get; set; }

		/// <summary>
		/// Only presence is checked for the setup type.
		/// </summary>
		public static ValidatorBase OtpType_Validator = new ValidatorBase(true);

		/// <returns>
		/// code returned by etc. Google Authenticator to prove setup success.
		/// </returns>
		[JsonProperty("authcode")]
        // Generation Path: #/paths/OnetimepasswordResourceType_Put/parameters/schema/authcode
		public string Authcode { get; set; }
		/// <summary>
		/// The authentication code is required but has no format rule, so any non-null string
		/// passes.
		/// </summary>
		public static ValidatorString Authcode_Validator = new ValidatorString(
            null,
            null,
            null,
            true
			);

		/// <summary>
		/// Verification token of currently active authentication factor
		/// </summary>
		[JsonProperty("token", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/OnetimepasswordResourceType_Put/parameters/schema/token
		public string Token { get; set; }
		/// <summary>
		/// The token pattern is not enforced, because Validate leaves Token out.
		/// </summary>
		public static ValidatorString Token_Validator = new ValidatorString(
            null,
            null,
            "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$",
            false
			);



        /// <summary>
        /// Only the setup type and the authentication code are checked before sending.
        /// </summary>
        public bool Validate()
        {
            return
            OtpType_Validator.Validate(OtpType) &&
            Authcode_Validator.Validate(Authcode);
        }
    }
}
