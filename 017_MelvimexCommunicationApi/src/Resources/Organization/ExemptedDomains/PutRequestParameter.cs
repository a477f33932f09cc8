/*
 * Request body for the exempted-domains Put. Put runs Validate, passes a failing body to
 * OnValidationError, and then still sends it as JSON unless that handler throws.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExemptedDomains
{
	public class PutRequestParameter
	{
		public static ValidatorArray Domains_Validator = new ValidatorArray(null, null, false, true);
		[JsonProperty("domains")]
		public ICollection<string> Domains { get; set; }

		public bool Validate()
		{
			return Domains_Validator.Validate(this.Domains);
		}

	}
}
