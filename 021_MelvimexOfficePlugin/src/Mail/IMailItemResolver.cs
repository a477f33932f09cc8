/*
 * Finds the Outlook mail for the active context, for a given context, or in an inspector by
 * Melvimex message id, optionally for drafts only, and reports the context type.
 */
namespace Melvimex.OfficePlugin.Mail
{
    using Microsoft.Office.Interop.Outlook;
    using Melvimex.Mail;
    using Melvimex.Messages;

    public interface IMailItemResolver
    {
        MailItem GetMailItemFromActiveContext(bool onlyReturnWhenDraft = false);
        MailItem GetMailItemFromContext(object context, bool tryGetActiveContextIfContextNull = true, bool onlyReturnWhenDraft = false);
        MailItem GetMailItemFromInspectorsByMelvimexMessageId(MelvimexMessageId melvimexMessageId);
        ContextType GetContextType();
    }
}
