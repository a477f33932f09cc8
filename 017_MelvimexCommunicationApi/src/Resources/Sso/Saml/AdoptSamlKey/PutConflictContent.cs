/*
 * Body parsed from a 409 reply to the key adoption PUT. It carries the email of the account that
 * already has a key, with a validator that Validate applies to it.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.AdoptSamlKey
{
	public class PutConflictContent : ResponseContent
	{
		///<summary>
		///Email address of the account that already has a key linked
		///</summary>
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
