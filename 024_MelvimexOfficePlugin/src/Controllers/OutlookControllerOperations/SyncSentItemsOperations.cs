using Microsoft.Extensions.Options;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;
#if NET47 || NET48
using Redemption;
#endif
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Configuration;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Models;
using Melvimex.OfficePlugin.Utils;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    internal class SyncSentItemsOperations : OperationsBase, ISyncSentItemsOperations
    {
        private readonly ISentFolderOperations _sentFoldersOperations;
        private static readonly SimpleAsyncLock _syncLock = new SimpleAsyncLock();

        public SyncSentItemsOperations(ISentFolderOperations sentFoldersOperations)
        {
            _sentFoldersOperations = sentFoldersOperations;
        }

        public void SyncSentItemsWithMelvimex(IMelvimexAccount account)
        {
            GeneralAddinUtils.RunAndForget(async () => await DoSyncSentItemsWithMelvimex(account));
        }

        private async Task DoSyncSentItemsWithMelvimex(IMelvimexAccount account)
        {
            try
            {
                var isSyncEnabled = MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>().CurrentValue.SyncSentItemsWithBackend
                        && account.Settings.SyncSentItemsThisAccount.Value;

                if (!isSyncEnabled)
                {
                    return;
                }
                using var _ = await _syncLock.LockAsync();

                if (account.Config.FirstSentItemsSyncCheck == default)
                {
                    account.Config.FirstSentItemsSyncCheck = DateTime.Now.ToUniversalTime();
                }

                var startDate = DateTime.UtcNow;

                if (!account.IsLoggedIn)
                {
                    return;
                }

                var senderAddress = account.EmailAddress.Canonical;
                _melvimexLogReporter.LogMessage($"SyncSentItems- Sync starting on {DateTime.UtcNow} UTC for account - {senderAddress}", ELogLevel.Info);

                MAPIFolder saveSentMessageFolderFromMail = null;

                AddinCallWrapper.TryExecute(() =>
                {
                    var sentItemsFolders = _sentFoldersOperations.GetSentItemsFolders(senderAddress, false, false);

                    if (sentItemsFolders.Any())
                    {
                        saveSentMessageFolderFromMail = sentItemsFolders.FirstOrDefault();

                        _melvimexLogReporter.LogMessage($"SyncSentItems- Sent items folder found with ID - {saveSentMessageFolderFromMail.EntryID}", ELogLevel.Info);
                    }

                    if (saveSentMessageFolderFromMail is null)
                    {
                        _melvimexLogReporter.LogMessage($"SyncSentItems- No sent folder could be found", ELogLevel.Info);

                        account.CallOnPropertyChangedEventSyncing(SyncStatus.SentItemsFolderError);

                        return;
                    }

                    if (account.Config.LastSentItemsSyncCheck != default)
                    {
                        startDate = account.Config.LastSentItemsSyncCheck.ToUniversalTime();
                        _melvimexLogReporter.LogMessage($"SyncSentItems- StartDate set to {startDate.ToUniversalTime()} UTC", ELogLevel.Info);
                    }
                });

                try
                {
                    account.CallOnPropertyChangedEventSyncing(SyncStatus.Syncing);
                    var skip = 0;
                    var stopAfterCurrentRun = false;

                    isSyncEnabled = MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>().CurrentValue.SyncSentItemsWithBackend
                        && account.Settings.SyncSentItemsThisAccount.Value;

                    var MelvimexMailDataItems = new List<MailDataMelvimexComponents>();

                    DateTime latestConversationDate = startDate;

                    _melvimexLogReporter.LogMessage($"SyncSentItems- LatestConversationDate updated to {latestConversationDate} UTC", ELogLevel.Info);

                    while (!stopAfterCurrentRun & isSyncEnabled)
                    {
                        // Check wether sync flag has been changed in the config
                        isSyncEnabled = MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>().CurrentValue.SyncSentItemsWithBackend
                        && account.Settings.SyncSentItemsThisAccount.Value;

                        if (skip > 0)
                        {
                            await Task.Delay(1000);
                        }

                        var conversations = await account.GetUpdatedConversationsSyncSentItemsAsync(startDate, skip, 1, "inbox");

                        _melvimexLogReporter.LogMessage($"SyncSentItems- {conversations.Count()} messages returned from API", ELogLevel.Info);

                        if (conversations.Count() < 1)
                        {
                            stopAfterCurrentRun = true;
                        }

                        skip = skip + 1;

                        foreach (var conversation in conversations.Where(x => x.AllDataReceived))
                        {
                            var subject = conversation.Subject;

                            var recipients = conversation.Participants.Select(p => new Recipient(p.Email, p.FullName, MapiRecipientType.MapiTo)).ToList();

                            var conversationMessages = conversation.Messages.Where(x => x.Sender.ToLower() == senderAddress && (startDate == DateTime.MinValue || x.Created >= startDate));

                            foreach (var conversationMessage in conversationMessages)
                            {
                                _melvimexLogReporter.LogMessage($"SyncSentItems- Message from {conversationMessage.Created} UTC adding to list of ", ELogLevel.Info);

                                try
                                {
                                    var newMailData = new MailData
                                    {
                                        HtmlBody = conversationMessage.Body,
                                        Subject = subject,
                                        FolderId = saveSentMessageFolderFromMail.EntryID,
                                        StoreId = saveSentMessageFolderFromMail.StoreID,
                                        SenderAddress = senderAddress,
                                        SentDate = conversationMessage.Created.DateTime.ToLocalTime(),
                                        Recipients = recipients
                                    };
                                    var mailData = newMailData;

                                    MelvimexMailDataItems.Add(new MailDataMelvimexComponents(mailData, conversation.ConversationId, conversationMessage.Id, conversationMessage.Created));

                                }
                                catch (Exception ex)
                                {
                                    _melvimexLogReporter.LogException(ex, ELogLevel.Error, account);
                                }
                            }
                        }
                    }

                    if (MelvimexMailDataItems.Count > 0)
                    {
                        SyncItemsNotInSentItemsFolder(account, saveSentMessageFolderFromMail, MelvimexMailDataItems, latestConversationDate);
                    }
                    else
                    {
                        SaveLatestConversationDate(account, DateTime.Now.ToUniversalTime());
                    }

                    _melvimexLogReporter.LogMessage($"SyncSentItems- Sync ending on {DateTime.Now}", ELogLevel.Info, account: account);
                }
                finally
                {
                    account.CallOnPropertyChangedEventSyncing(SyncStatus.Synced);
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, account);
            }
        }

        private void SaveLatestConversationDate(IMelvimexAccount account, DateTime latestConversationDate)
        {
            try
            {
                _melvimexLogReporter.LogMessage($"SyncSentItems- Updating LastSentItemsSyncCheck to date - {latestConversationDate} UTC", ELogLevel.Info);
                account.Config.LastSentItemsSyncCheck = latestConversationDate;
                return;
            }
            catch
            {
            }
        }
        private void SyncItemsNotInSentItemsFolder(IMelvimexAccount account, MAPIFolder saveSentMessageFolderFromMail, IEnumerable<MailDataMelvimexComponents> MelvimexMailDataItems, DateTime latestConversationDate)
        {
            // Move in 30 day blocks until we hit UtcNow
            var startDateToSearchInSentFolder = latestConversationDate;
            while (startDateToSearchInSentFolder < DateTime.UtcNow)
            {
                var endDateToSearchInSentFolder = startDateToSearchInSentFolder + TimeSpan.FromDays(30); 
                HashSet<string> conversationMessagesAlreadyInFolder = new HashSet<string>();
                AddinCallWrapper.WaitCall(() => conversationMessagesAlreadyInFolder = _sentFoldersOperations.GetAllConversationMessagesAlreadyInSentItemsSince(startDateToSearchInSentFolder, endDateToSearchInSentFolder, saveSentMessageFolderFromMail));

                _melvimexLogReporter.LogMessage($"SyncSentItems- Conversations count found in sent items folder - {conversationMessagesAlreadyInFolder.Count}", ELogLevel.Info);

                foreach (var melvimexMailData in MelvimexMailDataItems.Where(z => z.CreationDate >= startDateToSearchInSentFolder && z.CreationDate <= endDateToSearchInSentFolder))
                {
                    if (!conversationMessagesAlreadyInFolder.Contains(melvimexMailData.ConversationId + "|" + melvimexMailData.MessageId.ToString()))
                    {
                        try
                        {
                            AddinCallWrapper.TryExecute(() =>
                            {
                                FolderUtils.CreateMailInFolder(melvimexMailData.MailData.FolderId, melvimexMailData.MailData.StoreId, melvimexMailData.MailData.SenderAddress, melvimexMailData.MailData.Subject, melvimexMailData.MailData.HtmlBody, melvimexMailData.MailData.Recipients, melvimexMailData.MailData.Attachments, melvimexMailData.MailData.UserProperties, sentDate: melvimexMailData.MailData.SentDate);
                            });

                            latestConversationDate = melvimexMailData.CreationDate.UtcDateTime;
                        }
                        catch (Exception ex)
                        {
                            _melvimexLogReporter.LogError($"Error when adding file {melvimexMailData.ConversationId} to sent items folder: {ex.Message}", ex);
                        }
                    }
                }
                latestConversationDate = latestConversationDate.AddMilliseconds(5);
                SaveLatestConversationDate(account, latestConversationDate);
                startDateToSearchInSentFolder = endDateToSearchInSentFolder;
            }
        }
    }
}
