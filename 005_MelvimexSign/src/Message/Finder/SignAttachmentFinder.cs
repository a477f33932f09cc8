/*
 * Picks the sign attachment from a message's files by exact match on the shared attachment MIME
 * type. It returns the first match, or null when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Sign.Properties;

namespace Melvimex.Sign.Message.Finder
{
    public class SignAttachmentFinder
    {
        public IAttachedFileViewModel Find(IEnumerable<IAttachedFileViewModel> files)
        {
            return files.FirstOrDefault(f => f.MimeType == SharedPropertyProvider.AttachmentMimeType);
        }
    }
}
