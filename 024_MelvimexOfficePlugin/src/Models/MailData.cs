using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Melvimex.OfficePlugin.Models
{
    /// <summary>
    /// What the add-in memorizes of a sent mail to place a copy of it in a sent items folder later:
    /// the folder (entry and store id), sender, subject, HTML body, recipients, attachments (file
    /// path and name), user properties, the Outlook account it was sent with, and the sent date.
    /// </summary>
    public class MailData
    {
        public string FolderId { get; set; }

        public string StoreId { get; set; }

        public string SenderAddress { get; set; }

        public string Subject { get; set; }

        public string HtmlBody { get; set; }

        public List<Recipient> Recipients { get; set; } = new List<Recipient>();

        public IEnumerable<(string filePath, string fileName)> Attachments { get; set; }

        public IEnumerable<MailUserProperty> UserProperties { get; set; }

        public Account SendUsingAccount { get; set; }

        public DateTime? SentDate { get; set; }

        /// <summary>
        /// Takes the subject and recipients (address, name, type) from the mail; the rest as given.
        /// </summary>
        public static MailData Create(MailItem mail, string htmlBody, string senderAddress, string folderId,
            string storeId, Account sendUsingAccount)
        {
            var mailData = new MailData
            {
                FolderId = folderId,
                StoreId = storeId,
                SenderAddress = senderAddress,
                Subject = mail.Subject,
                HtmlBody = htmlBody,
                SendUsingAccount = sendUsingAccount
            };

            foreach (Microsoft.Office.Interop.Outlook.Recipient recipient in mail.Recipients)
            {
                mailData.Recipients.Add(new Recipient(recipient.Address, recipient.Name, recipient.Type));
            }

            return mailData;
        }
    }

    /// <summary>
    /// A mail to place in the sent items folder with the backend conversation and message it
    /// comes from, and when that message was created.
    /// </summary>
    public class MailDataMelvimexComponents
    {
        public MailDataMelvimexComponents(MailData mailData, string conversationId, long messageId, DateTimeOffset creationDate)
        {
            MailData = mailData;
            ConversationId = conversationId;
            MessageId = messageId;
            CreationDate = creationDate;
        }

        public MailData MailData { get; }

        public string ConversationId { get; }

        public long MessageId { get; }

        public DateTimeOffset CreationDate { get; }
    }
}
