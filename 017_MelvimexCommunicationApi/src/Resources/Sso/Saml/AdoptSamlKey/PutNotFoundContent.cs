/*
 * Body parsed from a 404 reply to the key adoption PUT. Its email is checked with the same length
 * value and pattern as the conflict body.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.AdoptSamlKey
{
	///<summary>
	///Email address of the registered account
	///</summary>
	public class PutNotFoundContent : ResponseContent
	{
		[JsonProperty("email")]
		public string Email { get; set; }
		
		public static ValidatorString Email_Validator = new ValidatorString(
			                                                                      255,
			                                                                      null,
			                                                                      @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
			                                                                      true
			                                                                      );
		
		public bool Validate()
		{
			return Email_Validator.Validate(this.Email);
		}
	}
}
