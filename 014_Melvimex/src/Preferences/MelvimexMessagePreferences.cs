/*
 * Message-level section of the saved preferences: sender address, three flags, the reply/forward
 * entry id and the expiration settings.
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;

	public class MelvimexMessagePreferences : MelvimexPreferencesBase
	{
		[JsonProperty("email")]
		public string EmailAddress { get; set; }

		[JsonProperty("enc")]
		public bool EncryptAttachments { get; set; }

		[JsonProperty("lock")]
		public bool IsLocked { get; set; }

		[JsonProperty("sec")]
		public bool Secured { get; set; }

		/// <summary>
		/// This has no JsonProperty, so it serializes under its own property name rather than a
		/// short key.
		/// </summary>
		public string SetReplyForwardEntryId { get; set; }

		[JsonProperty("exp")]
		public MelvimexMessageExpirationPreferences MessageExpiration { get; set; }
	}
}
