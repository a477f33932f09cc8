/*
 * Maps one choice of a form component to and from JSON, with a required Value plus an optional
 * label, subject, Svg string and flags. Validate checks Value alone, the only property whose
 * attribute does not ignore nulls. Every other property is left out of written JSON while null.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityFormChoice {
		[Newtonsoft.Json.JsonProperty("enables", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Enables { get; set; }

		/// <summary>
		/// Label is an EntityTranslatedString, the same type that EntityFormComponent uses for its
		/// label and text.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("label", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public EntityTranslatedString Label { get; set; }

		[Newtonsoft.Json.JsonProperty("subject", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Subject { get; set; }

		[Newtonsoft.Json.JsonProperty("svg", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Svg { get; set; }

		[Newtonsoft.Json.JsonProperty("value")]
		public string Value { get; set; }

		/// <summary>
		/// Unselectable and Default are bool?, so an absent key stays null rather than false and is
		/// not written back out.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("unselectable", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? Unselectable { get; set; }

		[Newtonsoft.Json.JsonProperty("default", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? Default { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && Value_Validator.Validate(Value)
			;
		}

		public static Base.ValidatorString Enables_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorBase Label_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorString Subject_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorString Svg_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		/// <summary>
		/// Value_Validator takes false as its last argument, where the validators for the optional
		/// strings take true.
		/// </summary>
		public static Base.ValidatorString Value_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			false
		);

		public static Base.ValidatorBase Unselectable_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorBase Default_Validator = new Base.ValidatorBase(false);

	}
}
