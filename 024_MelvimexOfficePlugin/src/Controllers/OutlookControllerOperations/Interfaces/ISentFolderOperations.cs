/*
 * Declares the handling of sent items. It finds the sent folders for a sending address and builds
 * MailData to place in them. It lists conversation messages already present between two dates. It
 * moves mail items into sent folders, either into given folders or into one found through a test
 * mail.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.OfficePlugin.Models;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface ISentFolderOperations
    {
        /// <summary>
        /// reportAsError and useDefaultFolders both default to false.
        /// </summary>
        List<MAPIFolder> GetSentItemsFolders(string emailAddressOfSendingAccount,             bool reportAsError = false, bool useDefaultFolders = false);

        MailData CreateMailDataToPutInSentItemsFolder(MailItem mail, string htmlBody, IMelvimexMessageOutlookEmail message,
            bool includeAttachments);

        HashSet<string> GetAllConversationMessagesAlreadyInSentItemsSince(DateTime startDate, DateTime endDate, MAPIFolder saveSentMessageFolderFromMail);
        void MoveItemToSentFolders(MailItem mailItem, string senderAddress, string currentFolder,
            IEnumerable<MAPIFolder> foldersToPlaceSentItemIn);

        void MoveMailItemToSentItemsFolderFoundViaTestMail(MailItem mailItem, MailData mailData);
    }
}
