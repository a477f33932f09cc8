/*
 * Holds the OK body of the message expiration policy PUT. It carries the
 * automaticScheduledExpiration flag and optional defaults of type
 * ScheduledExpirationDefaultOptions. Because of NullValueHandling.Ignore, a null Defaults is left
 * out when the object is serialized to JSON.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.MessageExpirationPolicy {
public class PutOKContent : ResponseContent {

	[JsonProperty("automaticScheduledExpiration")]
	public bool AutomaticScheduledExpiration { get; set; }
	public static ValidatorBase AutomaticScheduledExpiration_Validator = new ValidatorBase(true);

	[JsonProperty("defaults", NullValueHandling = NullValueHandling.Ignore)]
	public ScheduledExpirationDefaultOptions Defaults { get; set; }
	public static ValidatorBase Defaults_Validator = new ValidatorBase(false);

	public bool Validate() {
		// The result rests on AutomaticScheduledExpiration alone.
		return 	AutomaticScheduledExpiration_Validator.Validate(AutomaticScheduledExpiration) ;
	}

}}
