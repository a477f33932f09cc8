/*
 * Request body for the credentials Patch. The Patch method runs Validate, reports a failure to
 * OnValidationError, and then serializes this object as JSON.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.ExternalAccountCredentials
{
	public class PatchRequestParameter
	{
		public static ValidatorString EmailAddress_Validator = new ValidatorString(null, null, null, true);
		public static ValidatorString FormalName_Validator = new ValidatorString(255, 1, null, false);
		public static ValidatorString Password_Validator = new ValidatorString(null, null, null, true);
		/// <summary>
		/// Without NullValueHandling.Ignore, a null email or password is sent as an explicit JSON
		/// null, while a null formalName is omitted.
		/// </summary>
		[JsonProperty("emailAddress")]
		public string EmailAddress { get; set; }

		[JsonProperty("formalName", NullValueHandling=NullValueHandling.Ignore)]
		public string FormalName { get; set; }

		[JsonProperty("password")]
		public string Password { get; set; }

		public bool Validate()
		{
			// The && short-circuits: if the email check fails, Password is never checked.
			// FormalName takes no part.
			return EmailAddress_Validator.Validate(EmailAddress) && Password_Validator.Validate(Password);
		}
	}
}
