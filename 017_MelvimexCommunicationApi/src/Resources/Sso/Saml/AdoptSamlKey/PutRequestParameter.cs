/*
 * Request body for the key adoption PUT: an optional password of the current user and a required
 * SAML response token. Validate checks only the token.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.AdoptSamlKey
{
	public class PutRequestParameter
	{
		///<summary>
		///Password of the current user
		///</summary>
		[JsonProperty("password", NullValueHandling = NullValueHandling.Ignore)]
		public string Password { get; set; }
		
		/// <summary>
		/// Uses 72 and 1 and ends with false, matching its NullValueHandling.Ignore; Validate does
		/// not consult it.
		/// </summary>
		public static ValidatorString Password_Validator = new ValidatorString(
			                                                                      72,
			                                                                      1,
			                                                                      null,
			                                                                      false
			                                                                      );
		///<summary>
		///SAML Response
		///</summary>
		[JsonProperty("samlResponseJwt")]
		public string SamlResponseJwt { get; set; }
		
		/// <summary>
		/// Accepts two shapes. One is three dot-separated segments whose first starts with the
		/// literal eyJ. The other is Z followed by three dot-separated digit groups and then a dot
		/// and a final segment.
		/// </summary>
		public static ValidatorString SamlResponseJwt_Validator = new ValidatorString(
			                                                                      null,
			                                                                      null,
			                                                                      @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$",
			                                                                      true
			                                                                      );
		
		public bool Validate()
		{
			return SamlResponseJwt_Validator.Validate(this.SamlResponseJwt);
		}
	}
}
