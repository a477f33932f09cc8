/*
 * Writes message content into Outlook mail items: conversation text for drafts, HTML bodies for
 * the recipient and sender views, the subject and a DLP header. It also sets up a troubleshooting
 * draft from plain strings and a file path.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
 
namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IMailItemOperations
    {
        /// <summary>
        /// Both trailing parameters are optional: includePreviousMessages defaults to false and
        /// messageId to null.
        /// </summary>
        void AddMelvimexConversationToDraftMessageBody(MailItem mail, IMelvimexIncomingMessage message,
            IEnumerable<IMelvimexIncomingFile> filesToAttach, bool includePreviousMessages = false, long? messageId = null);
        void SetUpTroubleshootDraft(string to, string subject, string body, string attachmentFilePath);
        void UpdateMailHTMLBody(MailItem mail, IMelvimexIncomingMessage message);
        void UpdateMailHTMLBodyForSender(MailItem mail, IMelvimexIncomingMessage message);
        void UpdateMailSubject(MailItem mail, IMelvimexIncomingMessage message, bool justChanged);
        bool UpdateDLPHeader(MailItem mail, IMelvimexMessageOutlookEmail message);
    }
}
