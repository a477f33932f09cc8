namespace Melvimex.Communication.Api.Models {
	/// <summary>
	/// Footer text for one language.
	/// </summary>
	public class EntityFooter {
		[Newtonsoft.Json.JsonProperty("content")]
		public string Content { get; set; }

		[Newtonsoft.Json.JsonProperty("language")]
		public string Language { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && Content_Validator.Validate(Content)
				 && Language_Validator.Validate(Language)
			;
		}

		public static Base.ValidatorString Content_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			false
		);

		/// <summary>
		/// Language must be 2 or 3 lowercase letters, such as "en" or "deu". Uppercase or region
		/// forms such as "en-GB" fail.
		/// </summary>
		public static Base.ValidatorString Language_Validator = new Base.ValidatorString(
			null,
			null,
			"^[a-z]{2,3}$",
			false
		);

	}
}
