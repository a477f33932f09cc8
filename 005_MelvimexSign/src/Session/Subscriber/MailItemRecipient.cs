using Melvimex.Interop.Model;
using Melvimex.Interop.Model.Contracts;
using Melvimex.Mail;
using Melvimex.Recipients;

namespace Melvimex.Sign.Session.Subscriber
{
    /// <summary>
    /// A mail item's recipient seen as a Melvimex recipient, so the Sign factories and the analytics
    /// logger can take the recipients of the mail item: its address is its contact, and the Outlook
    /// type gives To, CC or BCC.
    /// </summary>
    internal sealed class MailItemRecipient : IMelvimexRecipient, IMelvimexContact
    {
        public MailItemRecipient(IRecipient recipient)
        {
            EmailAddress = new EmailAddress(recipient.Email);
            RecipientType = recipient.Type == OutlookRecipientType.Cc ? RecipientType.CC
                : recipient.Type == OutlookRecipientType.Bcc ? RecipientType.BCC
                : RecipientType.To;
        }

        public EmailAddress EmailAddress { get; set; }

        public RecipientType RecipientType { get; set; }

        public IMelvimexContact GetContact() => this;
    }
}
