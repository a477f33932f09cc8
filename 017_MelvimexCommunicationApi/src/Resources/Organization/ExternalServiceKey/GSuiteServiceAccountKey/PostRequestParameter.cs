/*
 * Request body for posting the G Suite service account key. Post calls Validate and hands a
 * failing body to OnValidationError, and it still sends the body unless that handler throws.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.GSuiteServiceAccountKey
{
	public class PostRequestParameter
	{
		public static ValidatorString ServiceAccountKey_Validator = new ValidatorString(null, null, null, true);
		[JsonProperty("serviceAccountKey")]
		public string ServiceAccountKey { get; set; }

		public bool Validate()
		{
			return ServiceAccountKey_Validator.Validate(ServiceAccountKey);
		}
	}
}
