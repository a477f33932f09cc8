using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Merge.Account
{
	/// <summary>
	/// JSON body for an account merge.
	/// </summary>
	public class PostRequestParameter
	{
		/// <summary>
		/// Id of the account that needs te be merged
		/// </summary>
		/// <value>Id of the account that needs te be merged</value>
		[JsonProperty("accountId")]
		public string AccountId { get; set; }

		/// <summary>
		/// Required, with no length limit and no pattern.
		/// </summary>
		public static ValidatorString AccountId_Validator = new Base.ValidatorString(null, null, null, true);

		public bool Validate()
		{
			return AccountId_Validator.Validate(AccountId);
		}
	}
}
