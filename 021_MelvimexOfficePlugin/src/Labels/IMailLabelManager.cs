/*
 * Declares updating the labels of an Outlook mail from its Melvimex draft message.
 */
namespace Melvimex.OfficePlugin.Labels
{
    using Microsoft.Office.Interop.Outlook;
    using Melvimex.Messages;

    public interface IMailLabelManager
    {
        void UpdateLabels(MailItem mail, IMelvimexDraftMessage message);
    }
}
