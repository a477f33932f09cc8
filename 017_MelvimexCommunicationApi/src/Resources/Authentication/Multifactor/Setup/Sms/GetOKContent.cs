/*
 * Holds the body of a successful SMS setup lookup, mapping the smsFactors JSON array to a
 * collection of SetupSMSFactorDetails. Validate returns SmsFactors_Validator's verdict on that
 * collection, which stays null when the field is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class GetOKContent : ResponseContent
	{
		[JsonProperty(PropertyName = @"smsFactors")]
		public System.Collections.Generic.ICollection<global::Melvimex.Communication.Api.Models.SetupSMSFactorDetails> SmsFactors { get; set; }

		public static global::Melvimex.Communication.Api.Base.ValidatorArray SmsFactors_Validator = new global::Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
		public bool Validate()
		{
			return SmsFactors_Validator.Validate(SmsFactors);
		}
	}
}
