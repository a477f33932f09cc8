/*
 * Recipients section of the preferences JSON: an only-required flag, the recipient entries and the
 * required recipient strings.
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;
	using System.Collections.Generic;

	public class MelvimexRecipientsModulePreferences : MelvimexPreferencesBase
	{
		[JsonProperty("or")]
		public bool OnlyRequiered { get; set; }

		[JsonProperty("rec")]
		public List<MelvimexRecipientPreferences> Recipients { get; set; }

		[JsonProperty("req")]
		public List<string> RequiredRecipients { get; set; }

		/// <summary>
		/// Both lists start empty, so callers can add to them without null checks.
		/// </summary>
		public MelvimexRecipientsModulePreferences()
		{
			Recipients = new List<MelvimexRecipientPreferences>();
			RequiredRecipients = new List<string>();
		}
	}
}
