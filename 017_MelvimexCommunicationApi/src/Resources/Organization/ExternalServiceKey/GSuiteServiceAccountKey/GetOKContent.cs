/*
 * Holds the OK body of the service account key GET and maps the JSON field lastUpdated to a
 * DateTimeOffset. Validate returns whatever the shared static LastUpdated_Validator reports for
 * that one value.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.GSuiteServiceAccountKey {
public class GetOKContent : ResponseContent {

	[JsonProperty("lastUpdated")]
	public System.DateTimeOffset LastUpdated { get; set; }
	public static ValidatorBase LastUpdated_Validator = new ValidatorBase(true);

	public bool Validate() {
		return 	LastUpdated_Validator.Validate(LastUpdated) ;
	}

}}
