/*
 * Maps a conversation starter, with its texts, an optional sender address, a subject and several
 * optional flags, to and from JSON. Validate checks Description, IntroductionText and IsPersonal
 * in that order and stops at the first failure. The nullable bool properties keep an absent flag
 * apart from false, and they are omitted from written JSON while null.
 */
namespace Melvimex.Communication.Api.Models {
	public class EntityConversationStarter {
		[Newtonsoft.Json.JsonProperty("description")]
		public string Description { get; set; }

		[Newtonsoft.Json.JsonProperty("email", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Email { get; set; }

		[Newtonsoft.Json.JsonProperty("isValidEmail", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? IsValidEmail { get; set; }

		[Newtonsoft.Json.JsonProperty("id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Id { get; set; }

		[Newtonsoft.Json.JsonProperty("introductionText")]
		public string IntroductionText { get; set; }

		[Newtonsoft.Json.JsonProperty("subject", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Subject { get; set; }

		/// <summary>
		/// This is a plain bool, so a missing key deserializes as false rather than null, unlike
		/// the optional flags below.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("isPersonal")]
		public bool IsPersonal { get; set; }

		[Newtonsoft.Json.JsonProperty("isDatetimeAdded", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? IsDatetimeAdded { get; set; }

		[Newtonsoft.Json.JsonProperty("isSubjectEditable", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? IsSubjectEditable { get; set; }

		[Newtonsoft.Json.JsonProperty("canOverwriteRecipient", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? CanOverwriteRecipient { get; set; }

		/// Attempts to validate this instance against JSON Schema. If false, the instance is invalid according to the schema.
		public bool Validate() {
			return true
				 && Description_Validator.Validate(Description)
				 && IntroductionText_Validator.Validate(IntroductionText)
				 && IsPersonal_Validator.Validate(IsPersonal)
			;
		}

		public static Base.ValidatorString Description_Validator = new Base.ValidatorString(
			255,
			null,
			null,
			false
		);

		public static Base.ValidatorString Email_Validator = new Base.ValidatorString(
			255,
			null,
			"^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$",
			true
		);

		public static Base.ValidatorBase IsValidEmail_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorString Id_Validator = new Base.ValidatorString(
			null,
			null,
			null,
			true
		);

		/// <summary>
		/// IntroductionText gets 4096 as its first argument, where Description, Email and Subject
		/// get 255.
		/// </summary>
		public static Base.ValidatorString IntroductionText_Validator = new Base.ValidatorString(
			4096,
			null,
			null,
			false
		);

		public static Base.ValidatorString Subject_Validator = new Base.ValidatorString(
			255,
			null,
			null,
			true
		);

		public static Base.ValidatorBase IsPersonal_Validator = new Base.ValidatorBase(true);

		public static Base.ValidatorBase IsDatetimeAdded_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorBase IsSubjectEditable_Validator = new Base.ValidatorBase(false);

		public static Base.ValidatorBase CanOverwriteRecipient_Validator = new Base.ValidatorBase(false);

	}
}
