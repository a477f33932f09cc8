/*
 * Holds the body of a successful exempted-domains Get, which GetResponse.Content reads from JSON
 * for an OK status.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExemptedDomains
{
	public class GetOKContent : ResponseContent
	{
		public static ValidatorArray Domains_Validator = new ValidatorArray(null, null, false, true);
		[JsonProperty("domains")]
		public ICollection<string> Domains { get; set; }

		/// <summary>
		/// Returns whatever the one shared static validator reports for Domains, including when
		/// Domains is null.
		/// </summary>
		public bool Validate()
		{
			return Domains_Validator.Validate(this.Domains);
		}
	}
}
