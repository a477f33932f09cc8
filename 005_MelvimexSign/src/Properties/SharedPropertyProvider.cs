namespace Melvimex.Sign.Properties
{
    /// <summary>
    /// The signing attachment's name and type and the web app's page addresses, shared by the
    /// builders and finders of this part.
    /// </summary>
    public static class SharedPropertyProvider
    {
        public static string AttachmentName => Resources.MelvimexSign_AttachmentName;

        public static string AttachmentMimeType => Resources.MelvimexSign_AttachmentMimeType;

        public static string SignDocumentUriTemplate => Resources.MelvimexSign_SignDocumentUriTemplate;

        public static string PrepareDocumentUriTemplate => Resources.MelvimexSign_PrepareDocumentUriTemplate;

        public static string ViewDocumentUriTemplate => Resources.MelvimexSign_ViewDocumentUriTemplate;

        public static string SignOverviewUriTemplate => Resources.MelvimexSign_SignOverviewUriTemplate;
    }
}
