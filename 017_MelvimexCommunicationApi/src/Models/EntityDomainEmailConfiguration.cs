/*
 * Groups five nested models for a mail domain, each read from JSON as its own object: three
 * EntityDnsRecord values (Cname, Dkim and Spf), an EntityDane and an EntityTrusted. Validate
 * passes each nested object to its validator in declaration order and stops at the first false.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityDomainEmailConfiguration {
		[Newtonsoft.Json.JsonProperty("cname")]
		public EntityDnsRecord Cname { get; set; }

		[Newtonsoft.Json.JsonProperty("dane")]
		public EntityDane Dane { get; set; }

		[Newtonsoft.Json.JsonProperty("dkim")]
		public EntityDnsRecord Dkim { get; set; }

		[Newtonsoft.Json.JsonProperty("spf")]
		public EntityDnsRecord Spf { get; set; }

		[Newtonsoft.Json.JsonProperty("trusted")]
		public EntityTrusted Trusted { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && Cname_Validator.Validate(Cname)
				 && Dane_Validator.Validate(Dane)
				 && Dkim_Validator.Validate(Dkim)
				 && Spf_Validator.Validate(Spf)
				 && Trusted_Validator.Validate(Trusted)
			;
		}

		/// <summary>
		/// Cname, Dkim and Spf share the EntityDnsRecord type, whose own Validate checks Check,
		/// Name and Value.
		/// </summary>
		public static Base.ValidatorBase Cname_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase Dane_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase Dkim_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase Spf_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase Trusted_Validator = new Base.ValidatorBase(true);

	}
}
