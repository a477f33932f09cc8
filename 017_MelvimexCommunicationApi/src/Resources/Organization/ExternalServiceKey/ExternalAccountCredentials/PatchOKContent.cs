/*
 * Holds the body returned by a successful credentials Patch. It has the same shape as the Get body
 * and is parsed by PatchResponse.Content only for an OK status.
 */
using Newtonsoft.Json;
using System;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.ExternalAccountCredentials
{
	public class PatchOKContent : ResponseContent
	{
		public static ValidatorString EmailAddress_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", false);
		public static ValidatorString FormalName_Validator = new ValidatorString(255, 1, null, false);
		public static ValidatorBase LastUpdated_Validator = new ValidatorBase(true);
		/// <summary>
		/// Ignore affects only serialization. On reading, an absent emailAddress or formalName
		/// leaves the property null.
		/// </summary>
		[JsonProperty("emailAddress", NullValueHandling=NullValueHandling.Ignore)]
		public string EmailAddress { get; set; }

		[JsonProperty("formalName", NullValueHandling=NullValueHandling.Ignore)]
		public string FormalName { get; set; }

		[JsonProperty("lastUpdated")]
		public DateTimeOffset LastUpdated { get; set; }

		/// <summary>
		/// Only LastUpdated is checked. If the JSON lacks it, the property keeps
		/// default(DateTimeOffset), and that value is what gets validated.
		/// </summary>
		public bool Validate()
		{
			return LastUpdated_Validator.Validate(LastUpdated);
		}
	}
}
