using Newtonsoft.Json;
using System.Collections.Generic;

using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainEmail
{
	/// <summary>
	/// >Response content object schema for Status Code 200 [OK]
	/// </summary>
	public class GetOKContent : ResponseContent
	{
		/// <summary>
		/// An array of domain email objects.
		/// </summary>
		[JsonProperty("items")]
		public ICollection<EntityDomainEmail> Items { get; set; }

		

		public static ValidatorArray Items_Validator = new ValidatorArray(default, default, false, false);

		public bool Validate()
		{
			var isValid = true;

			// GetResponse returns parsed content without calling this. Callers that need the check
			// must call Validate themselves.
			isValid &= Items_Validator.Validate(Items);

			return isValid;
		}
	}
}
