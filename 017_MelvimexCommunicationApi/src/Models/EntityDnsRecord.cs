namespace Melvimex.Communication.Api.Models {
	/// <summary>
	/// One DNS record to publish, with its name, its value and whether the check succeeded.
	/// </summary>
	public class EntityDnsRecord {
		[Newtonsoft.Json.JsonProperty("check")]
		public bool Check { get; set; }

		[Newtonsoft.Json.JsonProperty("name")]
		public string Name { get; set; }

		[Newtonsoft.Json.JsonProperty("value")]
		public string Value { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			// Check is a bool, so a missing key reads as false, which is the same as a failed
			// check.
			return true
				 && Check_Validator.Validate(Check)
				 && Name_Validator.Validate(Name)
				 && Value_Validator.Validate(Value)
			;
		}

		public static Base.ValidatorBase Check_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorString Name_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			false
		);

		public static Base.ValidatorString Value_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			false
		);

	}
}
