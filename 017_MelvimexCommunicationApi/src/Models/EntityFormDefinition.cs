/*
 * Maps a form definition to and from JSON: an optional translated title, a list of
 * EntityFormSection items and an optional subject template. Validate checks only Sections, the one
 * property written even when null.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityFormDefinition {
		[Newtonsoft.Json.JsonProperty("title", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public EntityTranslatedString Title { get; set; }

		/// <summary>
		/// A null list is written as JSON null. Its validator takes the same arguments as the
		/// recipient lists of EntityFlowInitiation.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("sections")]
		public System.Collections.Generic.ICollection<EntityFormSection> Sections { get; set; }

		[Newtonsoft.Json.JsonProperty("subjectTemplate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string SubjectTemplate { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && Sections_Validator.Validate(Sections)
			;
		}

		public static Base.ValidatorBase Title_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorArray Sections_Validator = new Base.ValidatorArray(
			null,
			null,
			false,
			false
		);

		public static Base.ValidatorString SubjectTemplate_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

	}
}
