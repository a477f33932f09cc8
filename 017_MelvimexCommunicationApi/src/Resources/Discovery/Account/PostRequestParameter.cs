/*
 * Body of the discovery/account POST: one "email" string checked by a static validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Discovery.Account
{
	public class PostRequestParameter
	{
		
		[JsonProperty("email")]
		public string Email { get; set; }

		public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);

	
		public bool Validate()
		{
			return
				Email_Validator.Validate(this.Email)
			;
		}
	
	}
}
