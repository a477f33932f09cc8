/*
 * Wraps an Outlook mail item so callers can read its sending account and recipients and add
 * recipients, and keeps the inspector session that produced it.
 */
using System.Collections.Generic;
using Melvimex.Interop.Model.Contracts;

namespace Melvimex.Interop.Model;

public class MailItem : IMailItem
{
    private readonly Microsoft.Office.Interop.Outlook.MailItem _mailItem;

    Microsoft.Office.Interop.Outlook.MailItem IMailItem.OutlookMailItem => _mailItem;
    /// <summary>
    /// Always returns an Account wrapper, even when the mail item or its account is null; in that
    /// case SmtpAddress is null.
    /// </summary>
    public IAccount? SendUsingAccount => new Account(_mailItem?.SendUsingAccount);
    public IEnumerable<IRecipient?> Recipients => GetRecipients();
    public IInspectorSession Owner { get; }

    public MailItem(IInspectorSession owner, Microsoft.Office.Interop.Outlook.MailItem mailItem)
    {
        Owner     = owner;
        _mailItem = mailItem;
    }

    /// <summary>
    /// Copies each Outlook recipient into a Recipient wrapper, and returns an empty list when the
    /// item or its recipient collection is null.
    /// </summary>
    private IEnumerable<IRecipient> GetRecipients()
    {
        var recipients = new List<IRecipient>();

        if (_mailItem?.Recipients == null)
        {
            return recipients;
        }

        foreach (Microsoft.Office.Interop.Outlook.Recipient r in _mailItem?.Recipients)
        {
            recipients.Add(new Recipient(r));
        }

        return recipients;
    }

    public void AddRecipients(IEnumerable<IRecipient> recipients)
    {
        if (_mailItem == null)
        {
            return;
        }

        foreach (var recipient in recipients)
        {
            // Each recipient is added by email, given its To, Cc or Bcc type, then resolved
            // against the address book.
            var r = _mailItem.Recipients.Add(recipient.Email);
            r.Type = (int)recipient.Type;
            r.Resolve();
        }
    }

    ~MailItem()
    {
        if (_mailItem != null)
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(_mailItem);
        }
    }
}
