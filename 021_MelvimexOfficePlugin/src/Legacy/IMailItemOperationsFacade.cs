/*
 * Legacy contract to update a mail's subject from a Melvimex message and to delete a mail item.
 */
namespace Melvimex.OfficePlugin.Legacy
{
    using System;
    using Microsoft.Office.Interop.Outlook;
    using Melvimex.Messages;

    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IMailItemOperationsFacade
    {
        void UpdateMailSubject(MailItem mailItem, IMelvimexMessage message, bool justChanged);
        void DeleteMailItem(MailItem mailItem);
    }
}
