/*
 * Works out which Outlook folders should hold a sent Melvimex mail and places the item there.
 * Folder choice starts from the entry IDs stored in the sender account's configuration. When none
 * of them resolve, GetSentMessagesFoldersForAccount sends a test mail with a recorded subject,
 * waits, and scans each store's default sent folder for that subject, writing any hits back to the
 * configuration through UpdateSentItemsFolder. MoveItemToSentFolders then moves the original item
 * into the first folder and copies it into the rest, while CreateMailDataToPutInSentItemsFolder
 * snapshots a mail into MailData together with its target folder IDs. Outlook COM objects obtained
 * along the way are passed to ReleaserUtils.TryRelease in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Models;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Utils;
using Account = Microsoft.Office.Interop.Outlook.Account;
using Recipient = Melvimex.OfficePlugin.Models.Recipient;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Implements ISentFolderOperations; the _melvimexLogReporter used throughout is not declared
    /// here and is inherited from OperationsBase.
    /// </summary>
    internal class SentFoldersOperations : OperationsBase, ISentFolderOperations
    {
        private readonly IOutlookController _outlookController;
        private readonly IMailHeaderStore _mailHeaderStore;
        private readonly IUserPropertyStore _userPropertyStore;
        private readonly IAccountManager _accountManager;
        /// <summary>
        /// Used to remove failed secondary copies in MoveItemToSentFolders and found test mails in
        /// FindFoldersContainingMail.
        /// </summary>
        private readonly IMailDeleteOperations _mailDeleteOperations;
        /// <summary>
        /// Persists an account's configuration after new sent folder entry IDs are added in
        /// UpdateSentItemsFolder.
        /// </summary>
        private readonly IUserConfigurationManager _userConfigurationManager;

        #region Feat: AIOP-36
        /// <summary>
        /// Key: email
        /// Value: Send-attempt-count
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _sentItemDetectionAttempsForEmail = new ConcurrentDictionary<string, int>();
        #endregion

        public SentFoldersOperations(IOutlookController outlookController, IMailHeaderStore mailHeaderStore,
            IUserPropertyStore userPropertyStore, IAccountManager accountManager, IMailDeleteOperations mailDeleteOperations
            , IUserConfigurationManager userConfigurationManager)
        {
            _outlookController = outlookController;
            _mailHeaderStore = mailHeaderStore;
            _userPropertyStore = userPropertyStore;
            _accountManager = accountManager;
            _mailDeleteOperations = mailDeleteOperations;
            _userConfigurationManager = userConfigurationManager;
        }


        /// <summary>
        /// Builds the MailData snapshot of an outgoing mail, including the entry ID and store ID of
        /// the folder the sent item should land in. Returns null if anything fails before
        /// MailData.Create, and a partly filled object if a later step fails.
        /// </summary>
        public MailData CreateMailDataToPutInSentItemsFolder(MailItem mail, string htmlBody,
            IMelvimexMessageOutlookEmail message, bool includeAttachments = false)
        {
            MailData mailValuesToMemorize = null;
            // The canonical sender address serves two purposes: it is the key for the configured
            // sent folders, and it is the fallback recipient when the mail has none.
            string sendingMailAddress = message.Account.EmailAddress.Canonical;

            // For a reply, the subject comes from the incoming message's conversation rather than
            // from the Outlook item, and it overwrites the subject MailData.Create copied.
            string subjectName = message.Conversation.IsReply
                ? message.Conversation.IncomingMessage.Conversation.Subject
                : mail.Subject;

            List<MAPIFolder> foldersToPlaceMelvimexMailItem = null;
            MAPIFolder primaryFolderToMoveSentItemTo = null;
            try
            {
                // Only configured folders are used here; useDefaultFolders stays false, so an
                // account without stored IDs yields an empty list and falls through to the item's
                // own folder.
                foldersToPlaceMelvimexMailItem = GetSentItemsFolders(sendingMailAddress);
                if (foldersToPlaceMelvimexMailItem.Any())
                {
                    // The first configured folder is the primary one, where MoveItemToSentFolders
                    // moves the original item; its IDs are what gets memorized.
                    primaryFolderToMoveSentItemTo = foldersToPlaceMelvimexMailItem.FirstOrDefault();
                }
                else
                {
                    try
                    {
                        // Reading SaveSentMessageFolder can throw; in that case the failure is
                        // only logged, and the folder IDs below stay null.
                        primaryFolderToMoveSentItemTo = mail.SaveSentMessageFolder;
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex, ELogLevel.Warning, message?.Account);
                    }
                }

                string primaryFolderEntryIdOfPlacedSentItem = null;
                string primaryFolderStoreIdOfPlacedSentItem = null;
                if (primaryFolderToMoveSentItemTo != null)
                {
                    primaryFolderEntryIdOfPlacedSentItem = primaryFolderToMoveSentItemTo.EntryID;
                    primaryFolderStoreIdOfPlacedSentItem = primaryFolderToMoveSentItemTo.StoreID;
                }

                // SendUsingAccount is stored in MailData so that GetAccountFromMailData can later
                // prefer it over an address lookup.
                Account usedOutlookAccount = mail.SendUsingAccount;

                mailValuesToMemorize = MailData.Create(mail, htmlBody, sendingMailAddress,
                    primaryFolderEntryIdOfPlacedSentItem, primaryFolderStoreIdOfPlacedSentItem, usedOutlookAccount);
                mailValuesToMemorize.Subject = subjectName; // add actual subject to memorized mail values

                // If no recipient has type 1 or 2 (for example, only type 3 recipients), the
                // sender is added as a type 1 recipient, so the snapshot always carries at least
                // one such recipient.
                if (!mailValuesToMemorize.Recipients.Any(r => r.Type == 1 || r.Type == 2))
                {
                    mailValuesToMemorize.Recipients.Add(new Recipient(sendingMailAddress, sendingMailAddress, 1));
                }

                if (includeAttachments)
                {
                    try
                    {
                        // An attachment failure is logged without a level, and the MailData is
                        // still returned without attachments.
                        mailValuesToMemorize.Attachments = _outlookController.AttachmentOps.GetMelvimexFilesToAddToEmail(mail, message);
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Warning, message?.Account);
            }
            finally
            {
                // Only the string IDs are kept in MailData, so the COM folder objects can be
                // released here whether or not an exception occurred.
                ReleaserUtils.TryRelease(primaryFolderToMoveSentItemTo);
                ReleaserUtils.TryRelease(foldersToPlaceMelvimexMailItem);
            }

            return mailValuesToMemorize;
        }

        /// <summary>
        /// Collects a "conversationId|index" key for every mail in the folder within the date range
        /// that carries both Melvimex properties, so callers can check whether a message is already
        /// present.
        /// </summary>
        public HashSet<string> GetAllConversationMessagesAlreadyInSentItemsSince(DateTime startDate, DateTime endDate,
            MAPIFolder saveSentMessageFolderFromMail)
        {
            HashSet<string> result = new HashSet<string>();

            List<MailItem> sentItems = null;
            try
            {
                // Errors while listing the folder are not caught here; they propagate to the
                // caller after the items are released.
                sentItems = OutlookUtils.FolderUtils.GetMailItemsFromFolder(saveSentMessageFolderFromMail, startDate, endDate);
                for (int x = sentItems.Count, i = 0; i < x; i++)
                {
                    MailItem item = sentItems[i];
                    try
                    {
                        // Items without the conversation ID property return null and are skipped
                        // without reading the index.
                        string conversationId = _userPropertyStore.Get("X-Melvimex-ConversationId", item);
                        if (conversationId != null)
                        {
                            long? index = _userPropertyStore.GetMelvimexMessageIndex(item);
                            if (!string.IsNullOrWhiteSpace(conversationId) && index != null)
                            {
                                // For example, conversation ID "abc" with message index 3 produces
                                // the key "abc|3"; a blank ID or a null index adds nothing.
                                result.Add(conversationId + "|" + index.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged and the loop moves on, so a single
                        // unreadable mail does not empty the result.
                        _melvimexLogReporter.LogException(ex);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(sentItems);
            }

            return result;
        }

        /// <summary>
        /// Moth expensive operation! This retrieves all sent folders from the mail account, and sends a testmail to get the right folder
        /// </summary>
        private void GetSentMessagesFoldersForAccount(string emailAddressOfSender, string emailAddressOfSendingAccount, Action<List<MAPIFolder>> moveToFolders, bool sendTestEmail = true)
        {
            // If already a configured sent folder contains a sent item of the account, return this folder
            List<MAPIFolder> foundFolders = GetSentItemsFolders(emailAddressOfSender).ToList();
            // Stored folders win. The moveToFolders callback then runs synchronously and no test
            // mail is sent.
            if (foundFolders.Count > 0)
            {
                moveToFolders(foundFolders);
                return;
            }

            // The test mail subject is the link between sending and searching:
            // SendTestMailToLocate records it on the account config, and the retry call finds it
            // here and searches for it.
            var account = _accountManager.GetAccount(new EmailAddress(emailAddressOfSender));
            var subjectOfMailToFind = account?.Config.SentTestMailSubject;
            if (!string.IsNullOrWhiteSpace(subjectOfMailToFind))
            {
                // The search runs after a one second delay, and moveToFolders is invoked only from
                // inside that delayed action, so callers must not expect a result on return.
                GeneralAddinUtils.DelayedStart(() =>
                {
                    // Now, search for folders containing the mail of the testmail that was sent before
                    List<MAPIFolder> sentFolders = FindFoldersContainingMail(subjectOfMailToFind, 5, true);
                    // Up to five items at each end of every store's sent folder are checked.
                    // Matching test mails are deleted once found.
                    if (sentFolders == null || sentFolders.Count == 0)
                    {
                        // Cannot find a folder, assume this was a problem with random random Melvimex test mails, now resend test mail
                        sentFolders = new List<MAPIFolder>();
                        if (sendTestEmail)
                        {
                            // At most one test mail is sent per top-level call, because the retry
                            // passes sendTestEmail as false. On that retry an empty search ends in
                            // moveToFolders with an empty list.
                            SendTestMailToLocate(emailAddressOfSender, emailAddressOfSendingAccount);
                            GeneralAddinUtils.DelayedStart(() =>
                            {
                                GetSentMessagesFoldersForAccount(emailAddressOfSender, emailAddressOfSendingAccount, moveToFolders, false);
                            }, TimeSpan.FromSeconds(10));
                        }
                        else
                        {
                            moveToFolders(sentFolders);
                        }
                    }
                    else
                    {
                        // Found folder entry IDs are stored in the account config, so the next
                        // call resolves them in GetSentItemsFolders without a test mail.
                        UpdateSentItemsFolder(account as IMelvimexAccount, sentFolders.Select(f => f.EntryID));
                        moveToFolders(sentFolders);
                    }
                }, TimeSpan.FromSeconds(1));

            }
            else
            {
                // With no recorded subject, a test mail is sent first. The ten second retry then
                // finds the subject that SendTestMailToLocate stored, provided the account exists.
                if (sendTestEmail)
                {
                    SendTestMailToLocate(emailAddressOfSender, emailAddressOfSendingAccount);
                    GeneralAddinUtils.DelayedStart(() =>
                    {
                        GetSentMessagesFoldersForAccount(emailAddressOfSender, emailAddressOfSendingAccount, moveToFolders, false);
                    }, TimeSpan.FromSeconds(10));
                }
                else
                {
                    // Reached only on the retry pass when there is still no subject, which happens
                    // when the account manager has no account for the sender.
                    moveToFolders(new List<MAPIFolder>());
                }
            }
        }

        /// <summary>
        /// This retrieves all configured sent folders from the config
        /// </summary>
        /// <param name="emailAddressOfSendingAccount"></param>
        /// <param name="reportAsError">True, when failures should be logged as errors</param>
        /// <returns></returns>
        public List<MAPIFolder> GetSentItemsFolders(string emailAddressOfSendingAccount, bool reportAsError = false,
            bool useDefaultFolders = false)
        {
            List<MAPIFolder> result = new List<MAPIFolder>();

            HashSet<string> foldersSet;   

            // An unknown sender address skips the configured folders entirely. Only the default
            // folder branch below can then produce a result.
            var accountOfSender = _accountManager.GetAccount(new EmailAddress(emailAddressOfSendingAccount));
            if (accountOfSender != null)
            {
                var folders = accountOfSender?.Config.SentItemFolders;
                if (folders == null)
                {
                    folders = new HashSet<string>();
                }
                foldersSet = folders;
                if (foldersSet.Count > 0)
                {
                    // Try to retrieve all saved folders for the sender, and check whether the still exist
                    foreach (string sentFolderEntryId in foldersSet)
                    {
                        try
                        {
                            // A stored entry ID that no longer resolves to a folder is left out of
                            // the result, but it stays in the configuration.
                            MAPIFolder sentItemFolderetFolder = OutlookUtils.FolderUtils.GetFolder(sentFolderEntryId);
                            if (sentItemFolderetFolder != null)
                            {
                                result.Add(sentItemFolderetFolder);
                            }
                        }
                        catch (Exception ex)
                        {
                            // reportAsError only chooses the log level, Error or Info; the failing
                            // ID is skipped in either case.
                            ELogLevel logLevel = reportAsError ? ELogLevel.Error : ELogLevel.Info;
                            MelvimexCore.Get<ILogger>().LogError($"Error in Getting sentFolder from configEntryId ({sentFolderEntryId})", ex, logLevel);
                        }
                    }
                }
            }

            // The default sent folder is consulted only when the caller opts in and no configured
            // folder was found. When that happens, its ID is also saved, so the next call finds it
            // as a configured folder.
            if (result.Count == 0 & useDefaultFolders)
            {
                // If there is no folder containing a sent item, take the default one and save it in the protocol
                try
                {
                    MAPIFolder defaultSentFolder =
                        OutlookUtils.FolderUtils.GetDefaultFolder(emailAddressOfSendingAccount, OlDefaultFolders.olFolderSentMail);

                    if (defaultSentFolder != null)
                    {
                        result.Add(defaultSentFolder);
                        // accountOfSender may be null here; in that case UpdateSentItemsFolder
                        // returns without saving anything.
                        UpdateSentItemsFolder(accountOfSender as IMelvimexAccount, new List<string>() { defaultSentFolder.EntryID });
                    }
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Adds entry IDs to the account's SentItemFolders set and saves the configuration. A null
        /// account or config makes this a no-op.
        /// </summary>
        public void UpdateSentItemsFolder(IMelvimexAccount account, IEnumerable<string> sentFolderEntryIds)
        {
            if (account?.Config == null)
            {
                return;
            }

            // SentItemFolders is a set, so adding an ID already present changes nothing. The
            // configuration is still saved afterwards.
            foreach (var id in sentFolderEntryIds)
            {
                account.Config.SentItemFolders.Add(id);
            }

            _userConfigurationManager.Update(account.Config, account);
        }

        /// <summary>
        /// The original item ends up in the first folder that accepts it, and every later folder
        /// receives a copy. A null or empty folder list does nothing.
        /// </summary>
        public void MoveItemToSentFolders(MailItem mailItem, string senderAddress, string currentFolder, IEnumerable<MAPIFolder> foldersToPlaceSentItemIn)
        {
            if (foldersToPlaceSentItemIn != null && foldersToPlaceSentItemIn.Any())
            {
                // The flag is cleared only after a successful placement. If the move into folder A
                // fails, the original is tried again for folder B instead of a copy.
                bool isFirstItemPlaced = true;

                foreach (MAPIFolder saveItemSentMessageFolder in foldersToPlaceSentItemIn)
                {
                    bool movedItemCorrectly = false;
                    if (isFirstItemPlaced)
                    {
                        try
                        {
                            // Skips the move when the item already sits in the target. Example:
                            // with folders A, B and C, and currentFolder equal to A's entry ID, A
                            // is left untouched and B and C each get a copy.
                            if (currentFolder == null || currentFolder != saveItemSentMessageFolder.EntryID)
                            {
                                mailItem.Move(saveItemSentMessageFolder);
                            }

                            movedItemCorrectly = true;

                            isFirstItemPlaced = false;
                        }
                        catch (Exception ex)
                        {
                            _melvimexLogReporter.LogError("Can not move item to primary save items folder: " + ex.Message, ex);
                        }
                    }
                    else
                    {
                        MailItem copyOfItem = null;
                        try
                        {
                            // The copy is made from the original after it was moved to the primary
                            // folder, and then moved on to this secondary folder.
                            copyOfItem = mailItem.Copy() as MailItem;
                            copyOfItem.Move(saveItemSentMessageFolder);
                            movedItemCorrectly = true;
                        }
                        catch (Exception ex)
                        {
                            _melvimexLogReporter.LogError("Can not move item to secondary sent items folder", ex);
                            // A copy that was created but could not be moved is deleted, so no
                            // stray duplicate remains wherever Copy placed it.
                            if (copyOfItem != null)
                            {
                                _mailDeleteOperations.DeleteEmail(copyOfItem);
                            }
                        }
                        finally
                        {
                            ReleaserUtils.TryRelease(copyOfItem);
                        }
                    }

                    // Either branch failing leaves an Error-level entry naming the folder ID and
                    // the sender; the loop still continues with the next folder.
                    if (!movedItemCorrectly)
                    {
                        _melvimexLogReporter.LogMessage($"Failed moving item to folder with id {saveItemSentMessageFolder.EntryID} for sender {senderAddress}", ELogLevel.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Overrides existing test mail properties
        /// </summary>
        /// <param name="senderEmailAddress"></param>
        private void SendTestMailToLocate(string senderEmailAddress, string accountEmailAddress)
        {
            // With no separate account address, the test mail is sent from, and by default to, the
            // sender address itself.
            accountEmailAddress = string.IsNullOrWhiteSpace(accountEmailAddress) ? senderEmailAddress : accountEmailAddress;

            var account = _accountManager.GetAccount(new EmailAddress(senderEmailAddress));
            var subjectOfTestMailForCurrentAccount = account?.Config.SentTestMailSubject;

            string sendTestMailGuid = Guid.NewGuid().ToString();
            // An existing recorded subject is reused as is. Only when none exists is a new subject
            // built from the localized text plus a fresh GUID, which makes it unique among sent
            // items.
            string sendTestMailSubject = subjectOfTestMailForCurrentAccount
                ?? ResourceProvider.GetString("melvimexMailToDetectSentFolderSubject", true, "") + " ( " + sendTestMailGuid + ")";

            var systemConfig = SystemConfigurationFacade.CurrentValue;
            EmailAddress sentTestMailToAddress = new EmailAddress(systemConfig.SentTestMailAddress);

            // The system-wide test address is used when it parses as valid; otherwise the mail
            // goes to the sending account's own address.
            var recipient = sentTestMailToAddress.IsValid ? sentTestMailToAddress.Original : accountEmailAddress;

            MailItem testMail = null;
            try
            {
                // The mail is created for the sender address; if creation returns null, nothing is
                // sent, but the subject is still recorded below.
                testMail = FolderUtils.CreateMailInFolder(null, null, senderEmailAddress, sendTestMailSubject, "", null, null, null, null);
                if (testMail != null)
                {
                    testMail.Recipients.Add(recipient);
                    Account usedAccountToSendThisMail = null;
                    try
                    {
                        // Use the right account to send, for the mail orginates from another account
                        usedAccountToSendThisMail = AccountUtils.GetAccount(accountEmailAddress);
                        // A lookup failure is logged, and the mail is still sent with Outlook's
                        // default account.
                        testMail.SendUsingAccount = usedAccountToSendThisMail;
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex);
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(usedAccountToSendThisMail);
                    }

                    // Add test-mail header to prevent zivvering during sending
                    _mailHeaderStore.Set("melvimex-action", "discard", testMail);

                    try
                    {
                        testMail.Send();

                        // EmailSubjectsToDelete is shared through the controller, so additions are
                        // made under a lock on the collection itself. The subject is added only if
                        // Send did not throw.
                        lock (_outlookController.EmailSubjectsToDelete)
                        {
                            // When using the right outlook account, it puts my mail directly in the right sent folder, so delete it right away
                            _outlookController.EmailSubjectsToDelete.Add(sendTestMailSubject);
                        }
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(testMail);
            }

            if (account != null)
            {
                // The subject is stored on the in-memory account config. This is what lets
                // GetSentMessagesFoldersForAccount search for it on its retry pass; no
                // configuration save happens here.
                account.Config.SentTestMailSubject = sendTestMailSubject;
            }
        }

        /// <summary>
        /// Locates the sent items folders of the sender, via a test mail when needed, and moves the mail item there
        /// </summary>
        /// <param name="mailItem"></param>
        /// <param name="mailData"></param>
        public void MoveMailItemToSentItemsFolderFoundViaTestMail(MailItem mailItem, MailData mailData)
        {
            Account sendingAccount = null;
            try
            {
                // The sending account, when found, supplies the SMTP address used to send any test
                // mail; otherwise the sender address is used for both roles.
                sendingAccount = GetAccountFromMailData(mailData);
                // Counts detection runs per sender address: the first call stores 1, and each
                // later call for the same address adds one.
                _sentItemDetectionAttempsForEmail.AddOrUpdate(mailData.SenderAddress, 1, (_, oldCount) => oldCount + 1);
                GetSentMessagesFoldersForAccount(mailData.SenderAddress, sendingAccount == null ? mailData.SenderAddress : sendingAccount.SmtpAddress, (List<MAPIFolder> folders) => {
                    // The item is moved only when at least one folder was found; an empty result
                    // leaves it where it is.
                    if (folders.Count > 0)
                    {
                        MoveItemToSentFolders(mailItem, mailData.SenderAddress, mailData.FolderId, folders);
                    }
                });
            }
            finally
            {
                ReleaserUtils.TryRelease(sendingAccount);
            }
        }

        /// <summary>
        /// Prefers the account memorized on MailData and falls back to looking up an account by the
        /// sender address. Any exception is logged and yields null.
        /// </summary>
        private Account GetAccountFromMailData(MailData mail)
        {
            Account sendingAccount = null;
            try
            {
                if (mail.SendUsingAccount != null)
                {
                    sendingAccount = mail.SendUsingAccount;
                }
                if (sendingAccount == null)
                {
                    sendingAccount = AccountUtils.GetAccount(mail.SenderAddress);
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }

            return sendingAccount;
        }

        /// <summary>
        /// This searches for the folders of the folder owner which contains the email (probably the Melvimex test mail)
        /// </summary>
        public List<MAPIFolder> FindFoldersContainingMail(string subjectOfMail, int maxItemsToSearchCount = 5, bool deleteFoundMails = false)
        {
            // Scans the default sent folder of every Outlook store for an item with exactly this
            // subject and returns each folder containing one, at most once per store.
            List<MAPIFolder> resultFolders = new List<MAPIFolder>();

            Stores stores = null;
            try
            {
                // Enumerate folders and stores
                stores = OutlookUtils.StoreUtils.GetStores();

                // The Stores collection is 1-based, so iteration runs from 1 through Count.
                for (int iterator = 1; iterator <= stores.Count; iterator++)
                {
                    Store store = null;
                    MAPIFolder sentItemFolder = null;
                    PropertyAccessor propertyAccessor = null;
                    Items items = null;
                    try
                    {
                        store = stores[iterator];

                        // Try to retrieve save send folder from this store, regardless of error
                        try
                        {
                            propertyAccessor = store.PropertyAccessor;
                            // The sent folder is found through the store's property for its entry
                            // ID, not through the configured IDs. A failure leaves sentItemFolder
                            // null, and the else branch below logs it.
                            var entryIdBytes = (byte[])propertyAccessor.GetProperty(OutlookUtils.SpecialItemUtils.GetMapiEntryIDForSpecialOutlookItem(OlDefaultFolders.olFolderSentMail));
                            // The raw entry ID bytes become an uppercase hex string, two
                            // characters per byte; for example, bytes 0x0A and 0xFF give "0AFF",
                            // the form GetFolder accepts.
                            string primaryFolderEntryIdOfSentFolder = string.Concat(entryIdBytes.Select(x => x.ToString("X2")));
                            sentItemFolder = OutlookUtils.FolderUtils.GetFolder(primaryFolderEntryIdOfSentFolder);
                        }
                        catch (Exception ex)
                        {
                            MelvimexCore.Get<ILogger>().LogException(ex);
                        }

                        if (sentItemFolder != null)
                        {
                            items = sentItemFolder.Items;

                            bool isFolderFound = false;
                            if (items != null && items.Count > 0)
                            {
                                // Example with 12 items and a limit of 5: the first loop checks
                                // indices 12 down to 8, and the second checks 1 to 5. With 3
                                // items, the first loop checks 3 to 1, and the second is skipped
                                // because the count does not exceed the limit.
                                int maxItemsToSearch = items.Count > maxItemsToSearchCount ? maxItemsToSearchCount : items.Count;
                                // The loop stops early once a match is found. An item that is not
                                // a MailItem makes the subject read throw; that is logged, and the
                                // scan continues.
                                for (int itemIterator = items.Count; itemIterator > items.Count - maxItemsToSearch && !isFolderFound; itemIterator--)
                                {
                                    MailItem sentMail = null;
                                    try
                                    {
                                        sentMail = items[itemIterator] as MailItem;
                                        if (sentMail.Subject == subjectOfMail)
                                        {
                                            isFolderFound = true;
                                            resultFolders.Add(sentItemFolder);
                                            // The found test mail is deleted so it does not remain
                                            // visible in the user's sent items.
                                            if (deleteFoundMails)
                                            {
                                                _mailDeleteOperations.DeleteEmail(sentMail);
                                            }
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MelvimexCore.Get<ILogger>().LogException(ex);
                                    }
                                    finally
                                    {
                                        ReleaserUtils.TryRelease(sentMail);
                                    }
                                }

                                // Maybe emails were added at the top of the list...  To counter this, try to also read from the top of the list..
                                for (int itemIterator = 1; itemIterator <= maxItemsToSearch && !isFolderFound && items.Count > maxItemsToSearchCount; itemIterator++)
                                {
                                    MailItem sentMail = null;
                                    try
                                    {
                                        sentMail = items[itemIterator] as MailItem;
                                        if (sentMail.Subject == subjectOfMail)
                                        {
                                            isFolderFound = true;
                                            resultFolders.Add(sentItemFolder);
                                            if (deleteFoundMails)
                                            {
                                                _mailDeleteOperations.DeleteEmail(sentMail);
                                            }
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MelvimexCore.Get<ILogger>().LogException(ex);
                                    }
                                    finally
                                    {
                                        ReleaserUtils.TryRelease(sentMail);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A store without a resolvable sent folder is only logged at Info
                            // level and contributes no folder.
                            MelvimexCore.Get<ILogger>().LogMessage($"Can not find sent items folder for store {store.DisplayName}", ELogLevel.Info);
                        }
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex);
                    }
                    finally
                    {
                        // Per-store COM objects are released after each iteration. The found
                        // folders themselves are kept in the result and stay with the caller.
                        ReleaserUtils.TryRelease(store);
                        ReleaserUtils.TryRelease(propertyAccessor);
                        ReleaserUtils.TryRelease(items);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(stores);
            }

            return resultFolders;
        }
    }
}
