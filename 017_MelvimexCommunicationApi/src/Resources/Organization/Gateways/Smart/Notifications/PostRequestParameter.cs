/*
 * Carries the body for the notifications POST. Target and overrule are serialized under those JSON
 * names as strings through TolerantStringEnumConverter, matching the shape the GET returns.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.Gateways.Smart.Notifications {
public class PostRequestParameter {

	[JsonProperty("target")]
	[JsonConverter(typeof(TolerantStringEnumConverter))]
	public ESmartGatewaySecuredSendingNotificationEnum Target { get; set; }
	public static ValidatorBase Target_Validator = new ValidatorBase(true);

	[JsonProperty("overrule")]
	[JsonConverter(typeof(TolerantStringEnumConverter))]
	public ESmartGatewaySecuredSendingNotificationEnum Overrule { get; set; }
	public static ValidatorBase Overrule_Validator = new ValidatorBase(true);

	/// <summary>
	/// Called by Post only when OnValidationError is set. It returns false as soon as the Target
	/// validator fails, without checking Overrule.
	/// </summary>
	public bool Validate() {
		return 	Target_Validator.Validate(Target) 
		 && 	Overrule_Validator.Validate(Overrule) ;
	}

}}
