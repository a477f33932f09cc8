using System.Globalization;
using System.Resources;

namespace Melvimex.Localization.Properties
{
    /// <summary>
    /// Strongly typed access to the add-in's texts in Resources.resx (manifest
    /// "Melvimex.Localization.Properties.Resources.resources").
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager is null)
                {
                    _resourceManager = new ResourceManager("Melvimex.Localization.Properties.Resources", typeof(Resources).Assembly);
                }

                return _resourceManager;
            }
        }

        /// <summary>
        /// The culture the texts are looked up in; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string melvimexSign_DownloadAuditReportSuffix_Text => ResourceManager.GetString(nameof(melvimexSign_DownloadAuditReportSuffix_Text), Culture);

        public static string melvimexSign_DownloadSignedSuffix_Text => ResourceManager.GetString(nameof(melvimexSign_DownloadSignedSuffix_Text), Culture);

        public static string melvimexSign_GeneralUploadDocumentFailedMessage => ResourceManager.GetString(nameof(melvimexSign_GeneralUploadDocumentFailedMessage), Culture);

        public static string melvimexSign_PlaceholderRemovalNotificationCaption => ResourceManager.GetString(nameof(melvimexSign_PlaceholderRemovalNotificationCaption), Culture);

        public static string melvimexSign_PlaceholderRemovalNotificationTitle => ResourceManager.GetString(nameof(melvimexSign_PlaceholderRemovalNotificationTitle), Culture);
    }
}
