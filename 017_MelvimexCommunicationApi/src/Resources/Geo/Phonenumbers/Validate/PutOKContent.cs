/*
 * Maps the body returned by the phone-number check from camel-case JSON names: SMS and voice
 * reachability, country code, formatted and national forms, number type and region.
 */
namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers.Validate
{
	using Newtonsoft.Json;

	public class PutOKContent : Base.ResponseContent
	{
		[JsonProperty(PropertyName = "canReceiveSms")]
		public bool CanReceiveSms { get; set; }

		[JsonProperty(PropertyName = "canReceiveVoice")]
		public bool CanReceiveVoice { get; set; }

		[JsonProperty(PropertyName = "countryCode")]
		public long CountryCode { get; set; }

		[JsonProperty(PropertyName = "formattedNumber")]
		public string FormattedNumber { get; set; }

		[JsonProperty(PropertyName = "nationalNumber")]
		public double NationalNumber { get; set; }

		/// <summary>
		/// The enum is read through TolerantStringEnumConverter instead of Json.NET's default enum
		/// handling.
		/// </summary>
		[JsonProperty(PropertyName = "numberType")]
		[JsonConverter(typeof(Base.TolerantStringEnumConverter))]
		public Models.EPhoneNumberType NumberType { get; set; }

		[JsonProperty(PropertyName = "region")]
		public string Region { get; set; }



		/// <summary>
		/// The &amp;&amp; chain stops at the first validator that returns false, so the result is
		/// true only when all seven accept their values.
		/// </summary>
		public bool Validate()
		{
			return true
				&& CanReceiveSms_Validator.Validate(CanReceiveSms)
				&& CanReceiveVoice_Validator.Validate(CanReceiveVoice)
				&& CountryCode_Validator.Validate(CountryCode)
				&& FormattedNumber_Validator.Validate(FormattedNumber)
				&& NationalNumber_Validator.Validate(NationalNumber)
				&& NumberType_Validator.Validate(NumberType)
				&& Region_Validator.Validate(Region)
				;
		}
		/// <summary>
		/// These validators are static, so one instance is shared by every PutOKContent, and
		/// replacing it changes validation for all of them.
		/// </summary>
		public static Base.ValidatorBase CanReceiveSms_Validator = new Base.ValidatorBase(false);
		public static Base.ValidatorBase CanReceiveVoice_Validator = new Base.ValidatorBase(false);
		public static Base.ValidatorNumber CountryCode_Validator = new Base.ValidatorNumber(null, null, false, null, false, false);
		public static Base.ValidatorString FormattedNumber_Validator = new Base.ValidatorString(null, null, null, false);
		public static Base.ValidatorNumber NationalNumber_Validator = new Base.ValidatorNumber(null, null, false, null, false, false);
		public static Base.ValidatorBase NumberType_Validator = new Base.ValidatorBase(false);
		/// <summary>
		/// Region is the only property here whose validator gets 2 and 2 as its first two
		/// arguments.
		/// </summary>
		public static Base.ValidatorString Region_Validator = new Base.ValidatorString(2, 2, null, false);
	}
}
