using Microsoft.Office.Interop.Outlook;
using Melvimex.OfficePlugin.Models.Contracts;

namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// An Outlook attachment with the info AttachmentUtils read from it; its index is the
    /// attachment's own 1-based position in the mail's collection.
    /// </summary>
    public class AttachmentExtended : IAttachmentExtended
    {
        public AttachmentExtended(Attachment attachment, AttachmentInfo info)
        {
            Attachment = attachment;
            Info = info;
        }

        public Attachment Attachment { get; }

        public int AttachmentIndex => Attachment.Index;

        public AttachmentInfo Info { get; }

        public bool? IsEmbedded { get; set; }
    }
}
