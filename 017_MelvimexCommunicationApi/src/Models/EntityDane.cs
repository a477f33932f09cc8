namespace Melvimex.Communication.Api.Models {
	/// <summary>
	/// DANE state of a domain, given as three booleans that are all required.
	/// </summary>
	public class EntityDane {
		[Newtonsoft.Json.JsonProperty("dnssecDomain")]
		public bool DnssecDomain { get; set; }

		[Newtonsoft.Json.JsonProperty("dnssecMailServer")]
		public bool DnssecMailServer { get; set; }

		[Newtonsoft.Json.JsonProperty("tlsa")]
		public bool Tlsa { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			// All three flags are value-type bools, so a missing JSON key deserialises as false
			// and still passes the required check.
			return true
				 && DnssecDomain_Validator.Validate(DnssecDomain)
				 && DnssecMailServer_Validator.Validate(DnssecMailServer)
				 && Tlsa_Validator.Validate(Tlsa)
			;
		}

		public static Base.ValidatorBase DnssecDomain_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase DnssecMailServer_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase Tlsa_Validator = new Base.ValidatorBase(true);

	}
}
