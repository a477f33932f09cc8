using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
{
    #region Usings

    #endregion

    /// <summary>
	/// OnetimepasswordResourceType resource represents the POST response.
	/// </summary>
    public class PostOKContent : ResponseContent
    {
        /// <summary>
		/// OTP type
		/// </summary>
		[JsonProperty("otpType"), JsonConverter(typeof(TolerantStringEnumConverter))]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/otpType
		public EOTPType OtpType { get; set; }

		/// <summary>
		/// Only presence is checked for the setup type; any value the tolerant converter produces
		/// passes.
		/// </summary>
		public static ValidatorBase OtpType_Validator = new ValidatorBase(true);

		/// <summary>
		/// Current status of the setup
		/// </summary>
		[JsonProperty("status"), JsonConverter(typeof(TolerantStringEnumConverter))]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/status
		public ESetupStatus Status { get; set; }

		/// <summary>
		/// Only presence is checked for the status; the converter reads unknown status strings
		/// without throwing.
		/// </summary>
		public static ValidatorBase Status_Validator = new ValidatorBase(true);

		/// <returns>
		/// device identification
		/// </returns>
		[JsonProperty("id")]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/id
		public string Id { get; set; }
		public static ValidatorString Id_Validator = new ValidatorString(
            null,
            null,
            null,
            true
			);

		/// <returns>
		/// base32 encoded secret string (excluding any padding).
		/// </returns>
		[JsonProperty("secret")]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/secret
		public string Secret { get; set; }
		/// <summary>
		/// The secret arrives without base32 padding, so any decoder used on it must accept
		/// unpadded input.
		/// </summary>
		public static ValidatorString Secret_Validator = new ValidatorString(
            null,
            null,
            null,
            true
			);

		/// <summary>
		/// Specified in seconds
		/// </summary>
		[JsonProperty("period", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/period
		public long? Period { get; set; }
		/// <summary>
		/// No bounds are set, so this validator accepts any period, and Validate never calls it.
		/// </summary>
		public static ValidatorNumber Period_Validator = new ValidatorNumber(
            null,
            null,
            false,
            null,
            false,
            false
			);

		/// <summary>
		/// The length of the verification code
		/// </summary>
		[JsonProperty("digits", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/digits
		public long? Digits { get; set; }
		/// <summary>
		/// No bounds are set on the code length, and Validate never calls this validator.
		/// </summary>
		public static ValidatorNumber Digits_Validator = new ValidatorNumber(
            null,
            null,
            false,
            null,
            false,
            false
			);

		/// <summary>
		/// HOTP counter for generation
		/// </summary>
		[JsonProperty("counter", NullValueHandling = NullValueHandling.Ignore)]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/counter
		public long? Counter { get; set; }
		public static ValidatorNumber Counter_Validator = new ValidatorNumber(
            null,
            null,
            false,
            null,
            false,
            false
			);

		/// <returns>
		/// The account identifier to show in the authenticator app
		/// </returns>
		[JsonProperty("account")]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/account
		public string Account { get; set; }
		public static ValidatorString Account_Validator = new ValidatorString(
            null,
            null,
            null,
            true
			);

		/// <summary>
		/// Contains the qrcode which can be scanned by authenticator mobile apps
		/// </summary>
		[JsonProperty("qrcode")]
        // Generation Path: #/paths/OnetimepasswordResourceType_Post/OK/Content/qrcode
		public string Qrcode { get; set; }
		/// <summary>
		/// The QR code must be base64 text of at most 1000000 characters with up to two trailing
		/// '=' signs; an empty string matches the pattern.
		/// </summary>
		public static ValidatorString Qrcode_Validator = new ValidatorString(
            1000000,
            0,
            "^[a-zA-Z0-9+/]*=?=?$",
            true
			);



        /// <summary>
        /// Period, Digits and Counter are optional, so they are left out of this check.
        /// </summary>
        public bool Validate()
        {
            // The checks short-circuit, so the first failing required field ends validation.
            return
            OtpType_Validator.Validate(OtpType) &&
            Status_Validator.Validate(Status) &&
            Id_Validator.Validate(Id) &&
            Secret_Validator.Validate(Secret) &&
            Account_Validator.Validate(Account) &&
            Qrcode_Validator.Validate(Qrcode);
        }
    }
}
