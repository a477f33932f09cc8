using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Geo.Languages.GuestEmail
{
	/// <summary>
	/// Response Content for Status Code 200
	/// The languages are returned.
	/// </summary>
	public class GetOKContent : ResponseContent
	{
		/// Validators
		public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

		/// Constructor
		public GetOKContent() { }


		/// <summary>
		/// The validator requires this array and does not allow null.
		/// </summary>
		[JsonProperty("items")]
		public ICollection<Melvimex.Communication.Api.Models.EntityLanguage> Items { get; set; }

		/// <summary>
		/// Validate this response content
		/// </summary>
		public bool Validate()
		{
			// Returns false when Items is missing or null; nothing calls this automatically.
			return (true
			&& Items_Validator.Validate(Items));
		}
	}
}
