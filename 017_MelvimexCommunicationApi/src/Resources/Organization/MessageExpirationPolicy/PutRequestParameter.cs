/*
 * Body of the message expiration policy PUT. The automaticScheduledExpiration flag is always
 * written, since a bool cannot be null. Defaults is serialized only when set, because
 * NullValueHandling.Ignore drops it from the JSON when null.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.MessageExpirationPolicy {
public class PutRequestParameter {

	[JsonProperty("automaticScheduledExpiration")]
	public bool AutomaticScheduledExpiration { get; set; }
	public static ValidatorBase AutomaticScheduledExpiration_Validator = new ValidatorBase(true);

	[JsonProperty("defaults", NullValueHandling = NullValueHandling.Ignore)]
	public ScheduledExpirationDefaultOptions Defaults { get; set; }
	public static ValidatorBase Defaults_Validator = new ValidatorBase(false);

	public bool Validate() {
		// The result rests on the flag's validator alone.
		return 	AutomaticScheduledExpiration_Validator.Validate(AutomaticScheduledExpiration) ;
	}

}}
