/*
 * Holds the JSON body of a 200 reply for one function, which GetResponse.Content deserializes into
 * it. The static validators are shared by every instance, and Validate checks the parsed values
 * against them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid
{
	/// <summary>
	/// Response Content for Status Code 200
	/// The Function data is returned.
	/// </summary>
	public class GetOKContent : ResponseContent
	{
		/// Validators
		public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
		public static ValidatorString Name_Validator = new ValidatorString(255, null, null, true);
		public static ValidatorString Description_Validator = new ValidatorString(null, null, null, false);
		public static ValidatorArray Permissions_Validator = new ValidatorArray(null, null, false, true);

		/// Constructor
		public GetOKContent() { }


		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// A missing or JSON-null description leaves this property null, and a null value is left
		/// out when serializing.
		/// </summary>
		[JsonProperty("description", NullValueHandling=NullValueHandling.Ignore)]
		public string Description { get; set; }

		[JsonProperty("permissions")]
		public ICollection<string> Permissions { get; set; }

		/// <summary>
		/// Validate this response content
		/// </summary>
		public bool Validate()
		{
			// Starting from true lets each check be one more && clause; evaluation stops at the
			// first validator returning false.
			return (true
			&& Id_Validator.Validate(Id)
			&& Name_Validator.Validate(Name)
			&& Permissions_Validator.Validate(Permissions));
		}
	}
}
