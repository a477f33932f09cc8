/*
 * Maps how a flow is started to and from JSON: a message definition, an AllowAnyRecipient flag and
 * two recipient lists. Validate checks all four properties in order and returns false at the first
 * rejection.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityFlowInitiation {
		[Newtonsoft.Json.JsonProperty("messageDefinition")]
		public MessageDefinition MessageDefinition { get; set; }

		[Newtonsoft.Json.JsonProperty("allowAnyRecipient")]
		public bool AllowAnyRecipient { get; set; }

		/// <summary>
		/// There is no NullValueHandling here, so a null list is written as JSON null rather than
		/// left out.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("allowedRecipients")]
		public System.Collections.Generic.ICollection<string> AllowedRecipients { get; set; }

		[Newtonsoft.Json.JsonProperty("fixedRecipients")]
		public System.Collections.Generic.ICollection<string> FixedRecipients { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && MessageDefinition_Validator.Validate(MessageDefinition)
				 && AllowAnyRecipient_Validator.Validate(AllowAnyRecipient)
				 && AllowedRecipients_Validator.Validate(AllowedRecipients)
				 && FixedRecipients_Validator.Validate(FixedRecipients)
			;
		}

		public static Base.ValidatorBase MessageDefinition_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase AllowAnyRecipient_Validator = new Base.ValidatorBase(true);

		/// <summary>
		/// Both recipient lists use the same ValidatorArray arguments, so they are held to the same
		/// rules.
		/// </summary>
		public static Base.ValidatorArray AllowedRecipients_Validator = new Base.ValidatorArray(
			null,
			null,
			false,
			false
		);

		public static Base.ValidatorArray FixedRecipients_Validator = new Base.ValidatorArray(
			null,
			null,
			false,
			false
		);

	}
}
