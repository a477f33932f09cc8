/*
 * Request body for the SMS setup PUT, carrying phonenumber, authcode and an optional token.
 * Validate returns the && of the phone number and authcode validators, so authcode is checked only
 * when the phone number passes.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class PutRequestParameter
	{
		[JsonProperty(PropertyName = @"phonenumber")]
		public string Phonenumber { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorString Phonenumber_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(255, null, null, true);

		[JsonProperty(PropertyName = @"authcode")]
		public string Authcode { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorString Authcode_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

		/// <summary>
		/// Ignored when null, so a request without a token sends no token field at all.
		/// </summary>
		[JsonProperty(PropertyName = @"token", NullValueHandling = NullValueHandling.Ignore)]
		public string Token { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorString Token_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", false);
		public bool Validate()
		{
			return Phonenumber_Validator.Validate(Phonenumber) && Authcode_Validator.Validate(Authcode);
		}
	}
}
