/*
 * Removes an Outlook item together with the plugin's own record of the message behind it, then
 * clears the copy that lands in the Deleted Items folder. DeleteEmail is the central path. It
 * drops the plugin-side message, reads the entry ID, inline state, trash folder ID and subject,
 * then closes or discards the item and deletes it. Finally it schedules DeleteFromFolder, which
 * starts three timed scans of the trash. Each scan deletes at most one item whose subject and
 * modification time match. Failures are logged and swallowed, and COM objects taken here are
 * released in finally blocks.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Common.Extensions;
using Melvimex.Internal;
using Melvimex.Office.Interop;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Mail;
using Melvimex.OfficePlugin.Utils;
using Melvimex.Messages;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    internal class MailDeleteOperations : OperationsBase, IMailDeleteOperations
    {
        private readonly IComObjectReleaser _comObjectReleaser;
        private readonly IExplorerOperations _explorerOperations;
        private readonly IMailItemResolver _mailItemResolver;
        private readonly IMailStore _mailStore;

        public MailDeleteOperations(
            IComObjectReleaser comObjectReleaser,
            IExplorerOperations explorerOperations,
            IMailItemResolver mailItemResolver,
            IMailStore mailStore)
        {
            _comObjectReleaser = comObjectReleaser;
            _explorerOperations = explorerOperations;
            _mailItemResolver = mailItemResolver;
            _mailStore = mailStore;
        }

        /// <summary>
        /// The item is tried as a draft first, and as an incoming message only if that yields
        /// nothing, so a draft never triggers the incoming removal. Each removal is passed to
        /// Forget rather than awaited, so this method returns before the plugin-side removal
        /// finishes.
        /// </summary>
        public void DeleteMessageFromMail(MailItem item)
        {
            //Easiest way to check if getting draft or incomingMessage
            try
            {
                var mailMessage = item.GetDraftMessageFromMail(false);
                if (mailMessage != null)
                {
                    MelvimexCore.Get<MelvimexMain>().DeleteMessage(mailMessage).Forget();
                    return;
                }

                var incomingMessage = item.GetIncomingMessageFromMail();
                if (incomingMessage != null)
                {
                    MelvimexCore.Get<MelvimexMain>().RemoveIncomingMessage(incomingMessage.Identifier).Forget();
                }
            }
            catch (Exception e)
            {
                this._melvimexLogReporter.LogException(e);
                //swallow it here! we don't trust it and can't do anything about it.
            }
        }

        /// <summary>
        /// The first strategy that applies picks the item. An explicit entry ID is looked up in the
        /// mail store and deleted without any subject check. Otherwise the active-context item is
        /// deleted if no subject was given or its subject matches. Otherwise the open inspectors
        /// are searched for the message ID. If nothing is found, only an info message is logged.
        /// </summary>
        public void DeleteEmailInActiveInspector(MelvimexMessageId melvimexMessageId, string entryIdOfMail = null, string subjectOfMailToLookFor = null)
        {
            MailItem mailItemToDelete = null;

            try
            {
                if (entryIdOfMail != null)
                {
                    mailItemToDelete = _mailStore.Get(entryIdOfMail);
                    this.DeleteEmail(mailItemToDelete);
                    return;
                }

                mailItemToDelete = _mailItemResolver.GetMailItemFromActiveContext(true);
                // A null subject turns off the check, so with no entry ID the active-context item
                // is handed to DeleteEmail as it is, even when it is null.
                if (subjectOfMailToLookFor == null || mailItemToDelete?.Subject == subjectOfMailToLookFor)
                {
                    this.DeleteEmail(mailItemToDelete);
                    return;
                }

                mailItemToDelete = _mailItemResolver.GetMailItemFromInspectorsByMelvimexMessageId(melvimexMessageId);
                if (mailItemToDelete != null)
                {
                    this.DeleteEmail(mailItemToDelete);
                    return;
                }

                _melvimexLogReporter.LogMessage(
                    $"Subject of draft to delete ({subjectOfMailToLookFor}) doest not equal subject of mail from context " +
                    $"({(mailItemToDelete == null? "mail is null" : mailItemToDelete.Subject)})! Mail is not deleted", ELogLevel.Info);
            }
            finally
            {
                _comObjectReleaser.TryRelease(mailItemToDelete);
            }
        }

        /// <summary>
        /// The order matters: the plugin-side message is removed first, then the values needed
        /// later are read, then the item is closed and deleted. Any exception is swallowed, so
        /// callers never see a failure.
        /// </summary>
        public void DeleteEmail(MailItem mailItem)
        {
            try
            {
                DeleteMessageFromMail(mailItem);

                // In Outlook an item has no entry ID until it is saved. For non-inline items an
                // empty ID therefore skips the delayed trash scan below.
                var entryId = mailItem.EntryID;

                //mailItem gets disposed after discarding, so we will be saving needed values
                bool isMailItemConcerningInlineResponse = mailItem.IsInlineResponse();
                string trashFolderId = GetTrashFolderId(mailItem);
                string subject = mailItem.Subject;

                if (isMailItemConcerningInlineResponse)
                {
                    this.TryCloseInlineResponse(mailItem);
                }
                else
                {
                    this.TryDiscardMail(mailItem);

                    //When using an element of Melvimex ribbon of the Explorer window, we can't use Discard() so
                    //we use Delete() again for non-inline responses
                    this.TryDeleteMail(mailItem);
                }

                // for inline responses and sent mails, we pass the Trash folder & subject, so the sent mail gets removed from trash
                if (isMailItemConcerningInlineResponse || !string.IsNullOrWhiteSpace(entryId))
                    this.DeleteEmailFromFolderDelayed(subject, trashFolderId, 100);
            }
            catch
            {

            }
        }

        /// <summary>
        /// If Close(olDiscard) throws, this falls back to pressing the discard button in the inline
        /// response. Delete is called whatever the outcome, and its failure is only logged.
        /// </summary>
        private void TryCloseInlineResponse(MailItem mailItem)
        {
            var succeeded = this.TryDiscardMail(mailItem);

            if (!succeeded)
            {
                this._melvimexLogReporter.LogMessage("Discarding by calling a method didn't work. Reverting to finding the discard button to close the inline response", ELogLevel.Info);
                GeneralAddinUtils.TryInvokeDiscardButtonInInlineResponse();
            }

            //We need to keep on trying to delete since after discarding it isn't sure when the UI element is removed for the actual mail message
            this.TryDeleteMail(mailItem);
        }

        private void TryDeleteMail(MailItem mailItem)
        {
            try
            {
                mailItem.Delete();
            }
            catch (Exception e)
            {
                this._melvimexLogReporter.LogException(e);
            }
        }

        /// <summary>
        /// Returns false instead of throwing, so TryCloseInlineResponse can choose the button
        /// fallback. DeleteEmail ignores the result.
        /// </summary>
        private bool TryDiscardMail(MailItem mailItem)
        {
            try
            {
                mailItem.Close(OlInspectorClose.olDiscard);

                return true;
            }
            catch (Exception e)
            {
                this._melvimexLogReporter.LogException(e);
                return false;
            }
        }

        private void DeleteEmailFromFolderDelayed(string subjectToDelete, string folderID, int delayInMs = 100)
        {
            GeneralAddinUtils.DelayedStart(() => this.DeleteFromFolder(subjectToDelete, folderID), TimeSpan.FromMilliseconds(delayInMs));
        }

        /// <summary>
        /// Goes from the item to its parent folder, then to the store, then to that store's Deleted
        /// Items folder, so the later search covers the trash in the same store. If the parent is
        /// not a MAPIFolder, the cast gives null and the next line throws. That exception is logged
        /// and null is returned.
        /// </summary>
        private string GetTrashFolderId(MailItem mailItem)
        {
            string trashFolderId = null;

            Store store = null;
            MAPIFolder parentFolder = null;
            MAPIFolder deleteFolder = null;

            try
            {
                parentFolder = mailItem.Parent as MAPIFolder;
                store = parentFolder.Store;


                deleteFolder = store.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
                trashFolderId = deleteFolder.EntryID;
            }
            catch (Exception e)
            {
                this._melvimexLogReporter.LogException(e);
            }
            finally
            {
                ReleaserUtils.TryRelease(store);
                ReleaserUtils.TryRelease(parentFolder);
                ReleaserUtils.TryRelease(deleteFolder);
            }

            return trashFolderId;
        }

        private void DeleteFromFolder(string subjectOfItemToDelete, string folderID)
        {
            // The window is fixed once here and shared by all three scans. A call at 12:00 accepts
            // items last modified from 11:55 through 12:05, even in the scan that runs 25 s later.
            DateTime minWindow = DateTime.Now.Subtract(new TimeSpan(0, 5, 0));
            DateTime maxWindow = DateTime.Now.AddMinutes(5);

            // Scans run 100 ms, 10 s and 25 s after this call, to catch a trash copy that appears
            // late. Each scan deletes at most one matching item.
            GeneralAddinUtils.DelayedStart(() => DeleteItemFromFolderWithinTimeframe(subjectOfItemToDelete, folderID, minWindow, maxWindow), TimeSpan.FromMilliseconds(100));
            GeneralAddinUtils.DelayedStart(() => DeleteItemFromFolderWithinTimeframe(subjectOfItemToDelete, folderID, minWindow, maxWindow), TimeSpan.FromMilliseconds(10000));
            GeneralAddinUtils.DelayedStart(() => DeleteItemFromFolderWithinTimeframe(subjectOfItemToDelete, folderID, minWindow, maxWindow), TimeSpan.FromMilliseconds(25000));
        }

        /// <summary>
        /// Returns quietly if the folder is missing or empty. Otherwise it checks only a few items
        /// at each end of the collection. It deletes the first item whose subject equals the given
        /// one exactly and whose LastModificationTime falls inside the inclusive window.
        /// </summary>
        private void DeleteItemFromFolderWithinTimeframe(string subjectOfItemToDelete, string folderID, DateTime minWindow, DateTime maxWindow)
        {
            MAPIFolder deleteFolder = null;
            Items deleteItems = null;

            try
            {
                deleteFolder = FolderUtils.GetFolder(folderID);
                if (deleteFolder == null)
                    return;

                bool deleted = false;

                deleteItems = deleteFolder.Items;

                //When an item is in the trash folder, it seems it's common for it to be inserted at the end of the collection
                if (deleteItems == null || deleteItems.Count <= 0)
                    return;

                //only check the last 5 items
                int amountOfItemsToCheck = deleteItems.Count > 5 ? 5 : deleteItems.Count;

                // Outlook Items indexes from 1, so this loop counts down from Count. With 8 items
                // it visits 8, 7, 6, 5 and 4; with 3 items it visits 3, 2 and 1.
                for (int i = deleteItems.Count; i > deleteItems.Count - amountOfItemsToCheck && !deleted; i--)
                {
                    MailItem item = null;
                    try
                    {
                        // An item that is not a MailItem casts to null, and the null-conditional
                        // checks then fail the match instead of throwing.
                        item = deleteItems[i] as Microsoft.Office.Interop.Outlook.MailItem;
                        if (item?.Subject == subjectOfItemToDelete &&
                            item?.LastModificationTime >= minWindow &&
                            item?.LastModificationTime <= maxWindow)
                        {
                            // deleted is set before Delete, so the second loop is skipped even
                            // when Delete throws.
                            deleted = true;
                            item?.Delete();
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        this._melvimexLogReporter.LogException(e);
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(item);
                    }
                }


                //if not already deleted, iterate in normal order
                for (int i = 1; i <= amountOfItemsToCheck && !deleted; i++)
                {
                    MailItem item = null;
                    try
                    {
                        // This pass covers indexes 1 up to at most 5, for trash copies placed at
                        // the start. A folder with 5 or fewer items is revisited here in the
                        // opposite order.
                        item = deleteItems[i] as MailItem;
                        if (item?.Subject == subjectOfItemToDelete &&
                            item?.LastModificationTime >= minWindow &&
                            item?.LastModificationTime <= maxWindow)
                        {
                            item?.Delete();
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        this._melvimexLogReporter.LogException(e);
                    }
                    finally
                    {
                        _comObjectReleaser.TryRelease(item);
                    }

                }
            }
            catch (Exception e)
            {
                this._melvimexLogReporter.LogException(e, ELogLevel.Debug);
            }
            finally
            {
                _comObjectReleaser.TryRelease(deleteFolder);
                _comObjectReleaser.TryRelease(deleteItems);
            }
        }

        /// <summary>
        /// Returns true only when the item's subject is in the set, judged by the set's comparer,
        /// and DeleteEmail was called. A null item, a null set or a missing subject all give false.
        /// DeleteEmail swallows its own exceptions, so true means the deletion was attempted, not
        /// that it succeeded.
        /// </summary>
        public bool DeleteEmailWhenSubjectMatches(MailItem? mailItem, HashSet<string>? subjectsOfMailsToBeDeleted)
        {
            if (mailItem is null)
            {
                return false;
            }

            bool wasDeleted = false;
            if (subjectsOfMailsToBeDeleted?.Contains(mailItem.Subject) == true)
            {
                try
                {
                    this.DeleteEmail(mailItem);
                    wasDeleted = true;
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
                }
            }

            return wasDeleted;
        }
    }
}
