/*
 * Declares a check of whether an explorer currently shows the Outbox folder.
 */
namespace Melvimex.OfficePlugin.Mail
{
    using Microsoft.Office.Interop.Outlook;

    public interface IOutboxFolderHelper
    {
        bool IsOutboxFolderSelected(Explorer explorer);
    }
}
