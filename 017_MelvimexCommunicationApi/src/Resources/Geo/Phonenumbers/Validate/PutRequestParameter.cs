/*
 * Request body for the phone-number check. The defaultRegion attribute omits it from the JSON when
 * null, a setting the phoneNumber attribute lacks. Validate passes only the phone number to its
 * static string validator.
 */
namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers.Validate
{
	using Newtonsoft.Json;

	public class PutRequestParameter
	{
		[JsonProperty(PropertyName = "defaultRegion", NullValueHandling = NullValueHandling.Ignore)]
		public string DefaultRegion { get; set; }

		[JsonProperty(PropertyName = "phoneNumber")]
		public string PhoneNumber { get; set; }



		public bool Validate()
		{
			return true
				&& PhoneNumber_Validator.Validate(PhoneNumber)
				;
		}
		public static Base.ValidatorString DefaultRegion_Validator = new Base.ValidatorString(2, 2, null, true);
		public static Base.ValidatorString PhoneNumber_Validator = new Base.ValidatorString(255, null, null, false);
	}
}
