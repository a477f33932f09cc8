/*
 * Holds the body of a successful SMS setup POST: a status enum read through
 * TolerantStringEnumConverter, an id and an optional token. Validate returns Status_Validator &&
 * Id_Validator, so the id check runs only if the status passes.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class PostOKContent : ResponseContent
	{
		[JsonProperty(PropertyName = @"status")]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public global::Melvimex.Communication.Api.Models.ESetupStatus Status { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorBase Status_Validator = new global::Melvimex.Communication.Api.Base.ValidatorBase(true);

		[JsonProperty(PropertyName = @"id")]
		public string Id { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);

		/// <summary>
		/// Because of NullValueHandling.Ignore, a JSON null for token is skipped on read and a null
		/// Token is omitted on write.
		/// </summary>
		[JsonProperty(PropertyName = @"token", NullValueHandling = NullValueHandling.Ignore)]
		public string Token { get; set; }
		public static global::Melvimex.Communication.Api.Base.ValidatorString Token_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);
		public bool Validate()
		{
			return Status_Validator.Validate(Status) && Id_Validator.Validate(Id);
		}
	}
}
