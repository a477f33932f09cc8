using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Merge.Guest
{
	/// <summary>
	/// JSON body for a guest merge.
	/// </summary>
	public class PostRequestParameter
	{
		/// <summary>
		/// Emailaddress of the guest account that needs te be merged
		/// </summary>
		/// <value>Emailaddress of the guest account that needs te be merged</value>
		[JsonProperty("emailAddress")]
		public string EmailAddress { get; set; }

		/// <summary>
		/// Required, at most 255 characters, and shaped like local@domain with at least one dot in
		/// the domain. Letters from any script are allowed.
		/// </summary>
		public static ValidatorString EmailAddress_Validator = new Base.ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

		public bool Validate()
		{
			return EmailAddress_Validator.Validate(EmailAddress);
		}
	}
}
