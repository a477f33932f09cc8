/*
 * Holds three counts read from JSON as long values and checks each one with its own static number
 * validator.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ConversationCounters
	{
		/// <summary>
		/// The type is not nullable, so a missing member leaves the property at 0.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("files", Required=Newtonsoft.Json.Required.Default)]
		public long Files { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("messages", Required=Newtonsoft.Json.Required.Default)]
		public long Messages { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("unread", Required=Newtonsoft.Json.Required.Default)]
		public long Unread { get; set; }

		public static ValidatorNumber Files_Validator = new ValidatorNumber(null, null, false, null, false, true);
		public static ValidatorNumber Messages_Validator = new ValidatorNumber(null, null, false, null, false, true);
		public static ValidatorNumber Unread_Validator = new ValidatorNumber(null, null, false, null, false, true);


		public bool Validate()
		{
			// The && chain short-circuits, so Messages and Unread are not checked once Files
			// fails.
			return Files_Validator.Validate(Files) && Messages_Validator.Validate(Messages) && Unread_Validator.Validate(Unread);		}

}


}
