/*
 * Pairs an Outlook attachment with its index and AttachmentInfo, plus a settable embedded flag
 * that may be null.
 */
using Microsoft.Office.Interop.Outlook;

namespace Melvimex.OfficePlugin.Models.Contracts
{
    public interface IAttachmentExtended
    {
        Attachment Attachment { get; }
        int AttachmentIndex { get; }
        AttachmentInfo Info { get; }
        bool? IsEmbedded { get; set; }
    }
}
