/*
 * Holds the body of a successful Get on the external service key access resource, which carries
 * the AccountsWithoutAccess count.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.Access
{
	public class GetOKContent : ResponseContent
	{
		public static ValidatorNumber AccountsWithoutAccess_Validator = new ValidatorNumber(null, null, false, null, false, true);
		[JsonProperty("accountsWithoutAccess")]
		public long AccountsWithoutAccess { get; set; }

		public bool Validate()
		{
			// The property is a non-nullable long, so a missing JSON field leaves it at 0, and the
			// validator sees that 0.
			return AccountsWithoutAccess_Validator.Validate(AccountsWithoutAccess);
		}
	}
}
