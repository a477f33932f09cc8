/*
 * Holds the body of a successful credentials Get, which GetResponse.Content reads from JSON for an
 * OK status. It carries the email address, formal name and last-update time, and Validate checks
 * them.
 */
using Newtonsoft.Json;
using System;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.ExternalAccountCredentials
{
	public class GetOKContent : ResponseContent
	{
		public static ValidatorString EmailAddress_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", false);
		public static ValidatorString FormalName_Validator = new ValidatorString(255, 1, null, false);
		public static ValidatorBase LastUpdated_Validator = new ValidatorBase(true);
		/// <summary>
		/// NullValueHandling.Ignore acts only when the object is written back to JSON. When
		/// reading, a missing string simply stays null.
		/// </summary>
		[JsonProperty("emailAddress", NullValueHandling=NullValueHandling.Ignore)]
		public string EmailAddress { get; set; }

		[JsonProperty("formalName", NullValueHandling=NullValueHandling.Ignore)]
		public string FormalName { get; set; }

		[JsonProperty("lastUpdated")]
		public DateTimeOffset LastUpdated { get; set; }

		/// <summary>
		/// The result depends on LastUpdated alone. If lastUpdated is missing from the JSON, the
		/// validator receives default(DateTimeOffset).
		/// </summary>
		public bool Validate()
		{
			return LastUpdated_Validator.Validate(LastUpdated);
		}
	}
}
