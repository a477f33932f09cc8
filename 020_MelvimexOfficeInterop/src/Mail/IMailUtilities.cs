using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Finds the window and Word editor a mail is open in.
    /// </summary>
    public interface IMailUtilities
    {
        Microsoft.Office.Interop.Word.Document GetWordEditorFromMail(MailItem mailItem);

        bool HasInspector(MailItem mailItem);

        Inspector GetInspector(MailItem mailItem);
    }
}
