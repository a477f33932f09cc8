/*
 * Maps a domain's email setup to and from JSON: a nested configuration object, the domain name and
 * an inbound delivery flag. Validate checks all three properties in declaration order and returns
 * false at the first rejection.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityDomainEmail {
		[Newtonsoft.Json.JsonProperty("configuration")]
		public EntityDomainEmailConfiguration Configuration { get; set; }

		[Newtonsoft.Json.JsonProperty("domain")]
		public string Domain { get; set; }

		/// <summary>
		/// This is not nullable, so a missing key reads as false.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("isInboundDirectDeliveryActive")]
		public bool IsInboundDirectDeliveryActive { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && Configuration_Validator.Validate(Configuration)
				 && Domain_Validator.Validate(Domain)
				 && IsInboundDirectDeliveryActive_Validator.Validate(IsInboundDirectDeliveryActive)
			;
		}

		public static Base.ValidatorBase Configuration_Validator = new Base.ValidatorBase(true);

		/// <summary>
		/// The arguments are the same as EntityClaimedDomain.Domain_Validator, so a domain accepted
		/// there is accepted here.
		/// </summary>
		public static Base.ValidatorString Domain_Validator = new Base.ValidatorString(
			null,
			null,
			"^((xn--)?[a-z0-9][a-z0-9-_]{0,61}[a-z0-9]{0,1})(\\.(xn--)?[a-z0-9][a-z0-9-_]{0,61}[a-z0-9]{0,1})*(\\.(xn--)?([a-z0-9\\-]{1,61}|[a-z0-9-]{1,30}\\.[a-z]{2,}))$",
			false
		);

		public static Base.ValidatorBase IsInboundDirectDeliveryActive_Validator = new Base.ValidatorBase(true);

	}
}
