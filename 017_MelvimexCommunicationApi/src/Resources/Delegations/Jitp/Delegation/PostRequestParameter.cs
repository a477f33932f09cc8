/*
 * Body of the token delegation POST: one "token" string, checked by Validate.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation
{
	public class PostRequestParameter
	{
		
		[JsonProperty("token")]
		public string Token { get; set; }

		/// <summary>
		/// Accepts either three dot-separated segments, the first starting "eyJ", or "Z" with three
		/// dot-separated digit groups and a last segment that may also contain '/'.
		/// </summary>
		public static ValidatorString Token_Validator = new ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);

	
		public bool Validate()
		{
			return
				Token_Validator.Validate(this.Token)
			;
		}
	
	}
}
