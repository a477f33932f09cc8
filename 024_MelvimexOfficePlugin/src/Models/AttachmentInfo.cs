using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// What AttachmentUtils read from an Outlook attachment: its name, identifier, mime type and
    /// type. HasErrors says that some of it could not be read (the name may then be the display name).
    /// </summary>
    public class AttachmentInfo
    {
        public string Name { get; set; }

        public IMelvimexFileIdentifier Identifier { get; set; }

        public string MimeType { get; set; }

        public OlAttachmentType AttachmentType { get; set; }

        public bool HasErrors { get; set; }
    }
}
