/*
 * JSON body for the one-time-password setup POST. It holds an OTP type enum written through
 * TolerantStringEnumConverter and an optional token that Json.NET omits when it is null. Validate
 * decides whether the caller's OnValidationError hook fires before sending.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
{
    #region Usings

    #endregion

    /// <summary>
	/// Request of OnetimepasswordResourceType.Post
	/// </summary>
    public class PostRequestParameter
    {
        /// <returns>
		/// OTP type
		/// </returns>
		[JsonProperty("otpType"), JsonConverter(typeof(TolerantStringEnumConverter))]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/parameters/schema/otpType
		public EOTPType OtpType { get; set; }

		public static ValidatorBase OtpType_Validator = new ValidatorBase(true);

		/// <summary>
		/// Verification token of currently active authentication factor
		/// </summary>
		[JsonProperty("token", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/parameters/schema/token
		public string Token { get; set; }
		public static ValidatorString Token_Validator = new ValidatorString(
            null,
            null,
            "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$",
            false
			);



        /// <summary>
        /// The result depends only on what OtpType_Validator reports for OtpType.
        /// </summary>
        public bool Validate()
        {
            return
            OtpType_Validator.Validate(OtpType);
        }
    }
}
