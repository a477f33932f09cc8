/*
 * Request body for the SMS setup POST, serialized with the JSON names phonenumber and token.
 * Validate reports only the phone number validator's result.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class PostRequestParameter
	{
		[JsonProperty(PropertyName = @"phonenumber")]
		public string Phonenumber { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorString Phonenumber_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(255, null, null, true);

		[JsonProperty(PropertyName = @"token", NullValueHandling = NullValueHandling.Ignore)]
		public string Token { get; set; }
		/// <summary>
		/// The pattern accepts one of two forms. The first is three dot-separated segments, the
		/// first starting with eyJ. The second is Z followed by three dot-separated digit groups
		/// and a final segment that may also contain '/'.
		/// </summary>
		public static global::Melvimex.Communication.Api.Base.ValidatorString Token_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", false);
		public bool Validate()
		{
			return Phonenumber_Validator.Validate(Phonenumber);
		}
	}
}
