/*
 * Holds the body of a successful one-time-password setup lookup, mapped from the JSON fields
 * otpType, status and id. Both enum fields are read through TolerantStringEnumConverter. Validate
 * returns the && of the OtpType and Status validators, so it stops at the first false.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
{
	public class GetOKContent : ResponseContent
	{
		[JsonProperty(PropertyName = @"otpType")]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public global::Melvimex.Communication.Api.Models.EOTPType OtpType { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorBase OtpType_Validator = new global::Melvimex.Communication.Api.Base.ValidatorBase(true);

		[JsonProperty(PropertyName = @"status")]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public global::Melvimex.Communication.Api.Models.ESetupStatus Status { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorBase Status_Validator = new global::Melvimex.Communication.Api.Base.ValidatorBase(true);

		/// <summary>
		/// With NullValueHandling.Ignore, a JSON null for id is skipped on read, so Id keeps its
		/// default of null. A null Id is also left out on write.
		/// </summary>
		[JsonProperty(PropertyName = @"id", NullValueHandling = NullValueHandling.Ignore)]
		public string Id { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);
		public bool Validate()
		{
			return OtpType_Validator.Validate(OtpType) && Status_Validator.Validate(Status);
		}
	}
}
