/*
 * Maps one communication log entry to and from JSON: a category, its label, a time, a description,
 * and an optional delegate and remote address. Validate checks the four properties that written
 * JSON always includes and returns false at the first rejection. Delegate and RemoteAddress are
 * left out of written JSON while null.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityCommunicationLog {
		[Newtonsoft.Json.JsonProperty("category")]
		public string Category { get; set; }

		[Newtonsoft.Json.JsonProperty("categoryLabel")]
		public string CategoryLabel { get; set; }

		/// <summary>
		/// A DateTimeOffset keeps the offset of the parsed time. If the key is missing, the value
		/// stays at DateTimeOffset.MinValue.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("date")]
		public System.DateTimeOffset Date { get; set; }

		[Newtonsoft.Json.JsonProperty("delegate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Delegate { get; set; }

		[Newtonsoft.Json.JsonProperty("description")]
		public string Description { get; set; }

		[Newtonsoft.Json.JsonProperty("remoteAddress", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string RemoteAddress { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && Category_Validator.Validate(Category)
				 && CategoryLabel_Validator.Validate(CategoryLabel)
				 && Date_Validator.Validate(Date)
				 && Description_Validator.Validate(Description)
			;
		}

		/// <summary>
		/// Validator fields are static and not readonly, so each one is shared by every instance,
		/// and replacing one changes Validate for all of them.
		/// </summary>
		public static Base.ValidatorString Category_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			false
		);

		public static Base.ValidatorString CategoryLabel_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			false
		);

		public static Base.ValidatorBase Date_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorString Delegate_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		public static Base.ValidatorString Description_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			false
		);

		public static Base.ValidatorString RemoteAddress_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

	}
}
