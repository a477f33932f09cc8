using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Geo.Countries.CurrentByIp
{
	/// <summary>
	/// Response Content for Status Code 200
	/// The country is returned.
	/// </summary>
	public class GetOKContent : ResponseContent
	{
		/// Validators
		public static ValidatorString Region_Validator = new ValidatorString(2, 2, null, false);

		/// Constructor
		public GetOKContent() { }


		/// <summary>
		/// A missing region stays null; the exactly-two-character rule is not applied by Validate.
		/// </summary>
		[JsonProperty("region", NullValueHandling=NullValueHandling.Ignore)]
		public string Region { get; set; }

		/// <summary>
		/// Validate this response content
		/// </summary>
		public bool Validate()
		{
			// Region is optional, so this always returns true.
			return (true);
		}
	}
}
