/*
 * A MediatR request that carries a mail item and a keep-signature flag. Its nested handler passes
 * both, unchanged, to the bookmarks store to remove the mail's bookmarks.
 */
using MediatR;

using Microsoft.Office.Interop.Outlook;

using Melvimex.Office.Interop.Mail;

namespace Melvimex.OfficePlugin.Mail;

public class RemoveBookmarksCommand : IRequest
{
    public MailItem MailItem { get; }
    public bool KeepSignature { get; }

    public RemoveBookmarksCommand(MailItem mailItem, bool keepSignature)
    {
        MailItem = mailItem;
        KeepSignature = keepSignature;
    }

    /// <summary>
    /// Deriving from RequestHandler gives a synchronous Handle, and the assembly scan in
    /// ServiceCollectionExtensions finds this nested class.
    /// </summary>
    public class Handler : RequestHandler<RemoveBookmarksCommand>
    {
        private readonly IBookmarksStore _bookmarksStore;

        public Handler(IBookmarksStore bookmarksStore)
        {
            _bookmarksStore = bookmarksStore;
        }

        protected override void Handle(RemoveBookmarksCommand request)
        {
            _bookmarksStore.RemoveMailBookmarks(request.MailItem, request.KeepSignature);
        }
    }
}
