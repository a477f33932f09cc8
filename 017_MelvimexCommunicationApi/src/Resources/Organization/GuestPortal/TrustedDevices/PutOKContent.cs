/*
 * Holds the OK body returned by the trusted devices PUT, echoing the enabled flag. A missing field
 * reads as false because a bool has no null state.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.GuestPortal.TrustedDevices {
public class PutOKContent : ResponseContent {

	[JsonProperty("enabled")]
	public bool Enabled { get; set; }
	public static ValidatorBase Enabled_Validator = new ValidatorBase(true);

	public bool Validate() {
		return 	Enabled_Validator.Validate(Enabled) ;
	}

}}
