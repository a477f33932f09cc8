/*
 * Holds the OK body of the smart gateway notifications GET. It has two enum fields, target and
 * overrule, and both are read from their JSON strings through TolerantStringEnumConverter.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.Gateways.Smart.Notifications {
public class GetOKContent : ResponseContent {

	[JsonProperty("target")]
	[JsonConverter(typeof(TolerantStringEnumConverter))]
	public ESmartGatewaySecuredSendingNotificationEnum Target { get; set; }
	public static ValidatorBase Target_Validator = new ValidatorBase(true);

	[JsonProperty("overrule")]
	[JsonConverter(typeof(TolerantStringEnumConverter))]
	public ESmartGatewaySecuredSendingNotificationEnum Overrule { get; set; }
	public static ValidatorBase Overrule_Validator = new ValidatorBase(true);

	/// <summary>
	/// Both validators must pass. Because &amp;&amp; stops at the first false, Overrule is never
	/// checked when Target already fails.
	/// </summary>
	public bool Validate() {
		return 	Target_Validator.Validate(Target) 
		 && 	Overrule_Validator.Validate(Overrule) ;
	}

}}
