/*
 * Body of the trusted devices PUT, serialized as an enabled field. False is still written, since a
 * bool has no null state.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.GuestPortal.TrustedDevices {
public class PutRequestParameter {

	[JsonProperty("enabled")]
	public bool Enabled { get; set; }
	public static ValidatorBase Enabled_Validator = new ValidatorBase(true);

	public bool Validate() {
		return 	Enabled_Validator.Validate(Enabled) ;
	}

}}
