/*
 * One recipient entry in the recipients section: name and address, access password and phone, lock
 * and removal flags, recipient type and a verification id, each under a short key.
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;
	using Melvimex.Recipients;

	public class MelvimexRecipientPreferences : MelvimexPreferencesBase
	{
		[JsonProperty("pass")]
		public string AccessPassword { get; set; }

		[JsonProperty("phone")]
		public string AccessPhoneNumber { get; set; }

		[JsonProperty("email")]
		public string EmailAddress { get; set; }

		[JsonProperty("nam")]
		public string FullName { get; set; }

		[JsonProperty("lock")]
		public bool IsLocked { get; set; }

		[JsonProperty("rem")]
		public bool IsRemovable { get; set; }

		[JsonProperty("rect")]
		public RecipientType RecipientType { get; set; }

		[JsonProperty("accid")]
		public string VerificationId { get; set; }
	}
}
