using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Functions
{
	/// <summary>
	/// Response Content for Status Code 200
	/// The list of Functions.
	/// </summary>
	public class GetOKContent : ResponseContent
	{
		/// Validators
		public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

		/// Constructor
		public GetOKContent() { }


		/// <summary>
		/// Required and not nullable, going by the validator.
		/// </summary>
		[JsonProperty("items")]
		public ICollection<Melvimex.Communication.Api.Models.FunctionEntity> Items { get; set; }

		/// <summary>
		/// Validate this response content
		/// </summary>
		public bool Validate()
		{
			// Items missing or null makes this false.
			return (true
			&& Items_Validator.Validate(Items));
		}
	}
}
