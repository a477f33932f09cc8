/*
 * Root object of the preferences JSON, with one child per module under a three-letter key.
 * PreferencesManager fills one from a draft when saving and parses one back when applying.
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;

	public class MelvimexPreferences : MelvimexPreferencesBase
	{
		[JsonProperty("acc")]
		public MelvimexAccessRightSetupPreferences AccessRights { get; set; }

		[JsonProperty("bod")]
		public MelvimexBodiesModulePreferences Bodies { get; set; }

		[JsonProperty("con")]
		public MelvimexConversationModulePreferences Conversation { get; set; }

		[JsonProperty("fil")]
		public MelvimexFilesModulePreferences Files { get; set; }

		[JsonProperty("msg")]
		public MelvimexMessagePreferences Message { get; set; }

		[JsonProperty("rec")]
		public MelvimexRecipientsModulePreferences Recipients { get; set; }

		[JsonProperty("val")]
		public MelvimexValidationPreferences Validation { get; set; }

		/// <summary>
		/// Every section is created up front, so fill code can write into sections without null
		/// checks, and sections absent from parsed JSON keep these empty defaults.
		/// </summary>
		public MelvimexPreferences()
		{
			Message = new MelvimexMessagePreferences();
			Files = new MelvimexFilesModulePreferences();
			Recipients = new MelvimexRecipientsModulePreferences();
			AccessRights = new MelvimexAccessRightSetupPreferences();
			Conversation = new MelvimexConversationModulePreferences();
			Validation = new MelvimexValidationPreferences();
			Bodies = new MelvimexBodiesModulePreferences();
		}

		public static MelvimexPreferences FromString(string preferences)
		{
			if (false == string.IsNullOrWhiteSpace(preferences))
			{
				// Blank input returns null rather than an empty object; malformed JSON throws from
				// Newtonsoft, which the public ApplyPreferences catches and logs.
				return JsonConvert.DeserializeObject<MelvimexPreferences>(preferences);
			}
			return null;
		}
	}
}
