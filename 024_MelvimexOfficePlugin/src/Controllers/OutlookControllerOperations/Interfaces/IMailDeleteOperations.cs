/*
 * Declares the deletion of mail items and of the message tied to a mail, deletion only when the
 * subject is in a given set, and deletion within the active inspector.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using Melvimex.Messages;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IMailDeleteOperations
    {
        void DeleteEmail(MailItem mailItem);
        void DeleteMessageFromMail(MailItem item);
        bool DeleteEmailWhenSubjectMatches(MailItem mailItem, HashSet<string> subjectsOfMailsToBeDeleted);
        /// <summary>
        /// Only the message id is required; entry id and subject default to null.
        /// </summary>
        void DeleteEmailInActiveInspector(MelvimexMessageId melvimexMessageId, string entryIdOfMail = null, string subjectOfMailToLookFor = null);
    }
}
