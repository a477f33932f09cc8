/*
 * Event payload carrying the mail item wrapper that a publisher event refers to.
 */
using System;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Publisher;

public class MailItemEventArgs : EventArgs
{
    public IMailItem MailItem { get; }

    public MailItemEventArgs(IMailItem mailItem)
    {
        MailItem = mailItem;
    }
}
