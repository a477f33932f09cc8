/*
 * Maps one form component to and from JSON: its component, data and render types, label and text,
 * choices, autocomplete data, defaults, item limits and pattern settings. Of its many properties,
 * only ComponentType, DataType and Required lack NullValueHandling.Ignore, and Validate checks
 * just those three, in that order, stopping at the first rejection. Every other property is
 * nullable or a reference and is left out of written JSON while null. The three enums pass through
 * TolerantStringEnumConverter when read and written.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityFormComponent {
		/// <summary>
		/// Autocomplete entries are EntityTranslatedString values, while AutocompleteSetting is a
		/// separate plain string.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("autocomplete", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<EntityTranslatedString> Autocomplete { get; set; }

		[Newtonsoft.Json.JsonProperty("autocompleteSetting", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string AutocompleteSetting { get; set; }

		/// <summary>
		/// The items are EntityFormChoice, which carries its own Validate. The Validate in this
		/// class does not read Choices.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("choices", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<EntityFormChoice> Choices { get; set; }

		/// <summary>
		/// ComponentType and DataType are non-nullable enums, so a missing key leaves the enum's
		/// default value. RenderType below is nullable and stays null instead.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("componentType")]
		[Newtonsoft.Json.JsonConverter(typeof(Base.TolerantStringEnumConverter))]
		public EComponentType ComponentType { get; set; }

		[Newtonsoft.Json.JsonProperty("dataType")]
		[Newtonsoft.Json.JsonConverter(typeof(Base.TolerantStringEnumConverter))]
		public EDataType DataType { get; set; }

		[Newtonsoft.Json.JsonProperty("defaultValue", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string DefaultValue { get; set; }

		[Newtonsoft.Json.JsonProperty("defaultValueKey", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string DefaultValueKey { get; set; }

		[Newtonsoft.Json.JsonProperty("imgUrl", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ImgUrl { get; set; }

		[Newtonsoft.Json.JsonProperty("key", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Key { get; set; }

		/// <summary>
		/// LinkedComponents and PatternReferences are string collections whose validators take the
		/// same arguments as those for Autocomplete and Choices.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("linkedComponents", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<string> LinkedComponents { get; set; }

		[Newtonsoft.Json.JsonProperty("label", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public EntityTranslatedString Label { get; set; }

		/// <summary>
		/// MaxItems and MinItems are long?, so a limit of 0 and an absent limit stay distinct.
		/// Their validators take the same arguments as the nullable-count validators of
		/// EntityClaimedDomain.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("maxItems", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long? MaxItems { get; set; }

		[Newtonsoft.Json.JsonProperty("minItems", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public long? MinItems { get; set; }

		[Newtonsoft.Json.JsonProperty("text", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public EntityTranslatedString Text { get; set; }

		[Newtonsoft.Json.JsonProperty("renderType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		[Newtonsoft.Json.JsonConverter(typeof(Base.TolerantStringEnumConverter))]
		public ERenderType? RenderType { get; set; }

		/// <summary>
		/// This is a plain bool, so a missing key reads as false.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("required")]
		public bool Required { get; set; }

		[Newtonsoft.Json.JsonProperty("uniqueItems", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? UniqueItems { get; set; }

		[Newtonsoft.Json.JsonProperty("pattern", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Pattern { get; set; }

		[Newtonsoft.Json.JsonProperty("patternReferences", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<string> PatternReferences { get; set; }

		[Newtonsoft.Json.JsonProperty("patternReplacementFileName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string PatternReplacementFileName { get; set; }

		[Newtonsoft.Json.JsonProperty("smtpFromBody", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? SmtpFromBody { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			// Each validator receives the property's current value. For the enums, that is the
			// already converted enum value, not the JSON text.
			return true
				 && ComponentType_Validator.Validate(ComponentType)
				 && DataType_Validator.Validate(DataType)
				 && Required_Validator.Validate(Required)
			;
		}

		/// <summary>
		/// Every array, string and number validator in this class takes true as its last argument,
		/// which matches properties that ignore nulls.
		/// </summary>
		public static Base.ValidatorArray Autocomplete_Validator = new Base.ValidatorArray(
			null,
			null,
			false,
			true
		);

		public static Base.ValidatorString AutocompleteSetting_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorArray Choices_Validator = new Base.ValidatorArray(
			null,
			null,
			false,
			true
		);

		/// <summary>
		/// ValidatorBase takes true for the three properties that Validate checks. Each other
		/// ValidatorBase here (Label, Text, RenderType, UniqueItems and SmtpFromBody) takes false.
		/// </summary>
		public static Base.ValidatorBase ComponentType_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase DataType_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorString DefaultValue_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorString DefaultValueKey_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorString ImgUrl_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorString Key_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorArray LinkedComponents_Validator = new Base.ValidatorArray(
			null,
			null,
			false,
			true
		);

		public static Base.ValidatorBase Label_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorNumber MaxItems_Validator = new Base.ValidatorNumber(
			null,
			null,
			false,
			null,
			false,
			true
		);

		public static Base.ValidatorNumber MinItems_Validator = new Base.ValidatorNumber(
			null,
			null,
			false,
			null,
			false,
			true
		);

		public static Base.ValidatorBase Text_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorBase RenderType_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorBase Required_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase UniqueItems_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorString Pattern_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorArray PatternReferences_Validator = new Base.ValidatorArray(
			null,
			null,
			false,
			true
		);

		public static Base.ValidatorString PatternReplacementFileName_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorBase SmtpFromBody_Validator = new Base.ValidatorBase(false);

	}
}
