/*
 * Parsed body of a 200 reply to the discovery/global/account POST: one "domain" string that
 * Validate checks with a shared static string validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api;

namespace Melvimex.Communication.Api.Resources.Discovery.Global.Account
{
	public class PostOKContent : ResponseContent
	{
		
		[JsonProperty("domain")]
		public string Domain { get; set; }

		public static ValidatorString Domain_Validator = new ValidatorString(255, 1, null, true);

	
		public bool Validate()
		{
			return
				Domain_Validator.Validate(this.Domain)
			;
		}
	
	}
}
