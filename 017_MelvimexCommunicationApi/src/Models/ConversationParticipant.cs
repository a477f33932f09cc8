/*
 * Describes a conversation participant (access right, contact details and removability) for
 * Newtonsoft.Json, with no extension dictionary or serialization callbacks. Validate checks
 * AccessRight, Email, Removable and Uuid, the four validators whose last argument is true, in that
 * order, stopping at the first failure.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;
	using Melvimex.Communication.Api.Base;

	public class ConversationParticipant
	{
		[Newtonsoft.Json.JsonPropertyAttribute("accessRight", Required=Newtonsoft.Json.Required.Default)]
		public EntityParticipantAccessRight AccessRight { get; set; }

		/// <summary>
		/// Nullable with NullValueHandling.Ignore, so null is not written, and Active is left out
		/// of Validate.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("active", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public bool? Active { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("email", Required=Newtonsoft.Json.Required.Default)]
		public string Email { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("fullName", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string FullName { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("picture", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Picture { get; set; }

		[Newtonsoft.Json.JsonPropertyAttribute("removable", Required=Newtonsoft.Json.Required.Default)]
		public bool Removable { get; set; }

		/// <summary>
		/// Uuid is a string written even when null, and Validate requires Uuid_Validator to accept
		/// it.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("uuid", Required=Newtonsoft.Json.Required.Default)]
		public string Uuid { get; set; }

		public static ValidatorBase AccessRight_Validator = new ValidatorBase(true);
		public static ValidatorBase Active_Validator = new ValidatorBase(false);
		public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
		/// <summary>
		/// FullName is built with 255 and 1 and the Subject validators with 255 and 0, so they
		/// differ only in the second argument.
		/// </summary>
		public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, false);
		public static ValidatorString Picture_Validator = new ValidatorString(null, null, null, false);
		public static ValidatorBase Removable_Validator = new ValidatorBase(true);
		public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, true);


		public bool Validate()
		{
			return AccessRight_Validator.Validate(AccessRight) && Email_Validator.Validate(Email) && Removable_Validator.Validate(Removable) && Uuid_Validator.Validate(Uuid);		}

}


}
