/*
 * Declares attachment handling between Outlook mail items and message models. It covers adding
 * files by path or as incoming message files, reacting to attachment add and remove events,
 * removing attachments from the model or from synced mail, syncing incoming files and listing
 * attachment names. The add methods return bool and take a doSave flag. The path-based overloads
 * also accept an optional hideAttachments flag that defaults to false.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
 
namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces
{
    public interface IAttachmentOperations
    {
        void AddAttachmentIconToMail(IMelvimexIncomingMessage message);
        bool AddFileToEmail(MailItem mailItem, string fileToAttach, bool doSave, bool hideAttachments = false);
        bool AddFilesToEmail(MailItem mailItem, IEnumerable<string> filesToAttach, bool doSave, bool hideAttachments = false);
        bool AddFileToEmail(MailItem mailItem, IMelvimexIncomingFile melvimexFileToAttach, bool doSave);
        bool AddFilesToEmail(MailItem mailItem, IEnumerable<IMelvimexIncomingFile> melvimexFilesToAttach, bool doSave);
        void ProcessAttachments(MailItem mail, IMelvimexMessageOutlookEmail message, bool forceUpdate = false);
        void OnAttachmentAdd(Attachment attachment);
        void OnAttachmentRemove(Attachment attachment);
        void RemoveAttachmentFromModel(IMelvimexMessageOutlookEmail fromMessage, IMelvimexFile file);
        /// <summary>
        /// The filesToRemove map from string to int is optional and defaults to null; saveMail
        /// defaults to false.
        /// </summary>
        bool RemoveAttachmentsFromSyncedMail(MailItem mail,IMelvimexIncomingMessage message,
            Dictionary<string, int> filesToRemove = null, bool saveMail = false);
        void SyncMelvimexFilesWithIncomingMailAttachments(IMelvimexIncomingMessage incoming,
            bool attachFilesFromAllMessages = false, bool forceRefresh = false);
        /// <summary>
        /// Returns a sequence of named (filePath, fileName) tuples rather than a list.
        /// </summary>
        IEnumerable<(string filePath, string fileName)> GetMelvimexFilesToAddToEmail(MailItem mail,
            IMelvimexMessageOutlookEmail message);
        List<string> GetAttachmentNames(MailItem mailItem);

        /// <summary>
        /// Unlike GetAttachmentNames, which returns a list read from a mail item, this returns a
        /// map from name to long built from a message model.
        /// </summary>
        Dictionary<string, long> GetAttachmentNamesFromMelvimexMessage(IMelvimexMessageOutlookEmail melvimexMessageOutlookEmail);
    }
}
