/*
 * Holds the attachment transformation settings: security protections and password, watermark,
 * document cleaning and PDF conversion. Their short JSON key prefixes group them (s_, w_, c_, p_).
 */
namespace Melvimex.Preferences
{
	using Newtonsoft.Json;

	public class MelvimexFileTransformationsPreferences : MelvimexPreferencesBase
	{
		[JsonProperty("s_p")]
		public bool AddSecurityCopyProtection { get; set; }

		/// <summary>
		/// The stored key comes from JsonProperty, so renaming a property keeps saved JSON
		/// readable, but changing a key does not.
		/// </summary>
		[JsonProperty("s_en")]
		public bool AddSecurityEnabled { get; set; }

		[JsonProperty("s_mp")]
		public bool AddSecurityModifyProtection { get; set; }

		[JsonProperty("s_pw")]
		public string AddSecurityPassword { get; set; }

		[JsonProperty("s_pp")]
		public bool AddSecurityPrintingProtection { get; set; }

		[JsonProperty("w_en")]
		public bool AddWatermarkEnabled { get; set; }

		[JsonProperty("c_en")]
		public bool CleanDocEnabled { get; set; }

		[JsonProperty("c_ra")]
		public bool CleanDocRemoveAuthorInfo { get; set; }

		[JsonProperty("c_rc")]
		public bool CleanDocRemoveComments { get; set; }

		[JsonProperty("c_rtc")]
		public bool CleanDocRemoveTrackedChanges { get; set; }

		[JsonProperty("p_en")]
		public bool ConvertToPDFEnabled { get; set; }
	}
}
