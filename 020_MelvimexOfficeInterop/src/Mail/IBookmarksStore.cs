using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Removes the signature and quoted-original bookmarks from a mail body.
    /// </summary>
    public interface IBookmarksStore
    {
        void RemoveMailBookmarks(MailItem mailItem, bool keepSignature);
    }
}
