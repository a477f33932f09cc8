/*
 * Represents one message as returned in a conversation response, with sender, participants, files,
 * quote, and bounce and open counts, deserialized by Newtonsoft.Json. Properties without
 * NullValueHandling.Ignore have validators ending in true. Properties with it have validators,
 * where present, ending in false. Validate chains only the first group with &&, so parts such as
 * Quote, Participant or ScheduledExpiration are not inspected by it. There is no extension data
 * dictionary, so unmapped JSON members are not kept.
 */
namespace Melvimex.Communication.Api.Models
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ConversationMessageResponse
	{
		/// <summary>
		/// Nullable, so an absent flag stays null instead of false; the same holds for Quoted.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("batchDownload", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? BatchDownload { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("bcc", Required=Newtonsoft.Json.Required.Default)]
		public bool Bcc { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("body", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Body { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("contentType", Required=Newtonsoft.Json.Required.Default)]
		public string ContentType { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("created", Required=Newtonsoft.Json.Required.Default)]
		public System.DateTimeOffset Created { get; set; }

		/// <summary>
		/// Written as null when unset, since it lacks NullValueHandling.Ignore, while Recipients is
		/// omitted when null.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("files", Required=Newtonsoft.Json.Required.Default)]
		public System.Collections.Generic.ICollection<FileInResponse> Files { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("id", Required=Newtonsoft.Json.Required.Default)]
		public long Id { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("messageDefinition", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public MessageDefinition MessageDefinition { get; set; }

		/// <summary>
		/// Mapped from the snake_case name opened_by, unlike the camelCase names around it.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("opened_by", Required=Newtonsoft.Json.Required.Default)]
		public long OpenedBy { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("participant", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Participant Participant { get; set; }

		/// <summary>
		/// A concrete List, unlike the ICollection used for Files, and no static validator refers
		/// to it.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("recipients", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public List<Participant> Recipients { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("quoted", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? Quoted { get; set; }

		/// <summary>
		/// Both bounce counts are plain longs, so a missing member reads as 0 and Validate still
		/// passes it to the number validator.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("softBouncedBy", Required=Newtonsoft.Json.Required.Default)]
		public long SoftBouncedBy { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("hardBouncedBy", Required=Newtonsoft.Json.Required.Default)]
		public long HardBouncedBy { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("quote", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public QuoteResponse Quote { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("revoked", Required=Newtonsoft.Json.Required.Default)]
		public bool Revoked { get; set; }

		/// <summary>
		/// Revoked and Deleted are non-nullable bools, so absent members read as false.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("deleted", Required=Newtonsoft.Json.Required.Default)]
		public bool Deleted { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("sender", Required=Newtonsoft.Json.Required.Default)]
		public string Sender { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("sentByDelegate", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Participant SentByDelegate { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("scheduledExpiration", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public ScheduledExpirationResponse ScheduledExpiration { get; set; }

		/// <summary>
		/// The validators are public static, non-readonly fields shared by every instance, so
		/// replacing one changes Validate for all messages.
		/// </summary>
		public static ValidatorBase BatchDownload_Validator = new ValidatorBase(false);
		public static ValidatorBase Bcc_Validator = new ValidatorBase(true);
		public static ValidatorString Body_Validator = new ValidatorString(null, null, null, false);
		/// <summary>
		/// Uses the same content type pattern as the draft request, but is built with true here, so
		/// Validate checks it.
		/// </summary>
		public static ValidatorString ContentType_Validator = new ValidatorString(null, null, "^(text/(plain|html))|(application/melvimex-special\\+json)$", true);
		public static ValidatorBase Created_Validator = new ValidatorBase(true);
		public static ValidatorArray Files_Validator = new ValidatorArray(null, null, false, true);
		public static ValidatorNumber Id_Validator = new ValidatorNumber(null, null, false, null, false, true);
		public static ValidatorBase MessageDefinition_Validator = new ValidatorBase(false);
		public static ValidatorNumber OpenedBy_Validator = new ValidatorNumber(null, null, false, null, false, true);
		public static ValidatorBase Participant_Validator = new ValidatorBase(false);
		public static ValidatorBase Quoted_Validator = new ValidatorBase(false);
		public static ValidatorNumber SoftBouncedBy_Validator = new ValidatorNumber(null, null, false, null, false, true);
		public static ValidatorNumber HardBouncedBy_Validator = new ValidatorNumber(null, null, false, null, false, true);
		public static ValidatorBase Quote_Validator = new ValidatorBase(false);
		public static ValidatorBase Revoked_Validator = new ValidatorBase(true);
		public static ValidatorBase Deleted_Validator = new ValidatorBase(true);
		/// <summary>
		/// Sender uses the same 255 argument and address pattern as ConversationParticipant.Email,
		/// and it is the last check in Validate.
		/// </summary>
		public static ValidatorString Sender_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
		public static ValidatorBase SentByDelegate_Validator = new ValidatorBase(false);
		public static ValidatorBase ScheduledExpiration_Validator = new ValidatorBase(false);


		public bool Validate()
		{
			// Evaluated left to right with short-circuiting, so a message whose ContentType fails
			// never reaches the Id or Sender checks.
			return Bcc_Validator.Validate(Bcc) && ContentType_Validator.Validate(ContentType) && Created_Validator.Validate(Created) && Files_Validator.Validate(Files) && Id_Validator.Validate(Id) && OpenedBy_Validator.Validate(OpenedBy) && SoftBouncedBy_Validator.Validate(SoftBouncedBy) && HardBouncedBy_Validator.Validate(HardBouncedBy) && Revoked_Validator.Validate(Revoked) && Deleted_Validator.Validate(Deleted) && Sender_Validator.Validate(Sender);		}

}


}
