using System.Resources;

namespace Melvimex.Sign.Properties
{
    /// <summary>
    /// Fixed values of the signing feature in Resources.resx (manifest "Melvimex.Sign.Properties.Resources.resources").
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
                    _resourceManager = new ResourceManager("Melvimex.Sign.Properties.Resources", typeof(Resources).Assembly);
                }

                return _resourceManager;
            }
        }

        public static string MelvimexSign_AttachmentName => ResourceManager.GetString(nameof(MelvimexSign_AttachmentName));

        public static string MelvimexSign_AttachmentMimeType => ResourceManager.GetString(nameof(MelvimexSign_AttachmentMimeType));

        public static string MelvimexSign_DataIntegrationAttributeValue => ResourceManager.GetString(nameof(MelvimexSign_DataIntegrationAttributeValue));

        public static string MelvimexSign_SignDocumentUriTemplate => ResourceManager.GetString(nameof(MelvimexSign_SignDocumentUriTemplate));

        public static string MelvimexSign_PrepareDocumentUriTemplate => ResourceManager.GetString(nameof(MelvimexSign_PrepareDocumentUriTemplate));

        public static string MelvimexSign_ViewDocumentUriTemplate => ResourceManager.GetString(nameof(MelvimexSign_ViewDocumentUriTemplate));

        public static string MelvimexSign_SignOverviewUriTemplate => ResourceManager.GetString(nameof(MelvimexSign_SignOverviewUriTemplate));
    }
}
