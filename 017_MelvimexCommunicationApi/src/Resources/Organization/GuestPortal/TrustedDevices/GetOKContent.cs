/*
 * Holds the OK body of the trusted devices GET, a single enabled flag. A bool cannot be null, so a
 * reply without that field leaves it false.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.GuestPortal.TrustedDevices {
public class GetOKContent : ResponseContent {

	[JsonProperty("enabled")]
	public bool Enabled { get; set; }
	public static ValidatorBase Enabled_Validator = new ValidatorBase(true);

	public bool Validate() {
		return 	Enabled_Validator.Validate(Enabled) ;
	}

}}
