using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Password
{
	public class PostRequestParameter
	{
		/// <summary>
		/// The new password to set
		/// </summary>
		/// <value>The new password to set</value>
		[JsonProperty("newPassword")]
		public string NewPassword { get; set; }

		/// <summary>
		/// The arguments appear to be max 72, min 1, no pattern, and required, going by the other
		/// validators.
		/// </summary>
		public static ValidatorString NewPassword_Validator = new Base.ValidatorString(72, 1, null, true);

		/// <summary>
		/// Specify is the user must change the password after this time or not
		/// </summary>
		/// <value>Specify is the user must change the password after this time or not</value>
		[JsonProperty("mustChange", NullValueHandling = NullValueHandling.Ignore)]
		public bool? MustChange { get; set; }

		/// <summary>
		/// Only NewPassword is checked by Validate. This validator is never consulted.
		/// </summary>
		public static ValidatorBase MustChange_Validator = new Base.ValidatorBase(false);

		public bool Validate()
		{
			return NewPassword_Validator.Validate(NewPassword);
		}
	}
}
