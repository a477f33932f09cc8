/*
 * Represents a conversation summary with counters, timestamps, labels, participants and sharing
 * data, read and written with Newtonsoft.Json. Counters is a nested ConversationCounters, but this
 * code hands it to Counters_Validator and does not call ConversationCounters.Validate directly.
 * Validate covers the eight properties without NullValueHandling.Ignore, whose validators end in
 * true, and skips SpecialId and Subject.
 */
namespace Melvimex.Communication.Api.Models
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ConversationResponse
	{
		[Newtonsoft.Json.JsonPropertyAttribute("counters", Required=Newtonsoft.Json.Required.Default)]
		public ConversationCounters Counters { get; set; }

		/// <summary>
		/// Created, LastMessage and ReadMarker are non-nullable DateTimeOffset values, so missing
		/// members leave default(DateTimeOffset).
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("created", Required=Newtonsoft.Json.Required.Default)]
		public System.DateTimeOffset Created { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("id", Required=Newtonsoft.Json.Required.Default)]
		public string Id { get; set; }

		/// <summary>
		/// Labels and Participants share the same ValidatorArray arguments: null, null, false,
		/// true.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("labels", Required=Newtonsoft.Json.Required.Default)]
		public System.Collections.Generic.ICollection<string> Labels { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("lastMessage", Required=Newtonsoft.Json.Required.Default)]
		public System.DateTimeOffset LastMessage { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("participants", Required=Newtonsoft.Json.Required.Default)]
		public System.Collections.Generic.ICollection<Participant> Participants { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("readMarker", Required=Newtonsoft.Json.Required.Default)]
		public System.DateTimeOffset ReadMarker { get; set; }

		/// <summary>
		/// Share and Id are strings written even when null, and Validate checks both.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("share", Required=Newtonsoft.Json.Required.Default)]
		public string Share { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("specialId", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string SpecialId { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("subject", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Subject { get; set; }

		public static ValidatorBase Counters_Validator = new ValidatorBase(true);
		public static ValidatorBase Created_Validator = new ValidatorBase(true);
		public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
		public static ValidatorArray Labels_Validator = new ValidatorArray(null, null, false, true);
		public static ValidatorBase LastMessage_Validator = new ValidatorBase(true);
		public static ValidatorArray Participants_Validator = new ValidatorArray(null, null, false, true);
		public static ValidatorBase ReadMarker_Validator = new ValidatorBase(true);
		public static ValidatorString Share_Validator = new ValidatorString(null, null, null, true);
		public static ValidatorString SpecialId_Validator = new ValidatorString(null, null, null, false);
		/// <summary>
		/// Has the same arguments as the draft request's Subject_Validator, and is not part of
		/// Validate.
		/// </summary>
		public static ValidatorString Subject_Validator = new ValidatorString(255, 0, null, false);


		public bool Validate()
		{
			// Short-circuits left to right, so if Counters fails, none of the later seven checks
			// run.
			return Counters_Validator.Validate(Counters) && Created_Validator.Validate(Created) && Id_Validator.Validate(Id) && Labels_Validator.Validate(Labels) && LastMessage_Validator.Validate(LastMessage) && Participants_Validator.Validate(Participants) && ReadMarker_Validator.Validate(ReadMarker) && Share_Validator.Validate(Share);		}

}


}
