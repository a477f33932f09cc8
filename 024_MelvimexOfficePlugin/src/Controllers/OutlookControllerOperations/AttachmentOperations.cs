/*
 * Keeps the attachments of Outlook mails and the file lists of message models in step, in both
 * directions. For a draft, attachment add and remove events are collapsed by a shared 200 ms timer
 * into one call to ProcessAttachments. That call compares the mail's attachments with the model's
 * files by identifier and count, starts adding the attachments that are missing and drops model
 * files that no longer have an attachment. For a received mail,
 * SyncMelvimexFilesWithIncomingMailAttachments waits two seconds and then attaches the local
 * copies of the message's files, or HTML link files once a size budget is used up. It records
 * their server ids in the "x-melvimex-AddedAttachment" user property and schedules retries with
 * growing delays when saving fails. A set of entry ids marks mails that are already synced, three
 * lock objects serialize processing, removal and syncing, and the COM objects taken here are
 * handed to ReleaserUtils.TryRelease in finally blocks.
 */
using AddinExpress.MSO;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Extensions.Logging;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Models.StaticWrappers;
using Melvimex.Internal.Utils;
using Melvimex.Localization.Provider;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookControllerOperations.Interfaces;
using Melvimex.OfficePlugin.Controllers.OutlookUtils;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Models;
using Melvimex.OfficePlugin.Models.Contracts;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Office.Interop.Mail;
using System.Threading;
using MediatR;
using Exception = System.Exception;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.OfficePlugin.Controllers.OutlookControllerOperations
{
    /// <summary>
    /// Instance operations over mail attachments. Processing, removal and syncing each take their
    /// own lock on this instance. The debounce timer is static, so every instance shares it.
    /// </summary>
    internal class AttachmentOperations : OperationsBase,IAttachmentOperations
    {
        public AttachmentOperations(IOutlookController outlookController, ICurrentMessageOperations currentMessageOperations, IUserPropertyStore userPropertyStore, IMailStore mailStore, IRetryManager retryManager, IGeneralUtilsFacade generalUtilsFacade)
        : base()
        {
            _currentMessageOperations = currentMessageOperations;
            _outlookController = outlookController;
            _userPropertyStore = userPropertyStore;
            _mailStore = mailStore;
            _retryManager = retryManager;
            _generalUtilsFacade = generalUtilsFacade;
        }

        #region consts and properties
        /// <summary>
        /// Joins and splits the server ids stored in the added-attachment property. For example,
        /// ["a","b"] is stored as "a|b", and an id that contains '|' is read back as two ids.
        /// </summary>
        private const char ATTACHMENT_ID_SEPARATOR = '|';
        /// <summary>
        /// Used as the retry count when AddAttachmentToMail looks up an attachment's file path, and
        /// as the cap on rescheduled syncs. With retryCounter going from 0 to 4, the resyncs are
        /// delayed 2, 4, 6, 8 and 10 seconds, and at 5 no further one is scheduled.
        /// </summary>
        private const int SYNC_MAX_RETRIES = 5;

        /// <summary>
        /// Entry ids of received mails whose files were all attached and saved. The sync returns
        /// early for these unless forceRefresh is set. This class only adds to the set, so a mail
        /// stays marked for the lifetime of the instance.
        /// </summary>
        private readonly HashSet<string> _mailentryIdsWithSuccessfullAddedAttachments = new HashSet<string>();

        /// <summary>
        /// Serializes ProcessAttachments, so the timer thread and direct callers never compare the
        /// same model against the mail at the same time.
        /// </summary>
        private readonly object _processAttachmentsLock = new object();
        /// <summary>
        /// Serializes RemoveAttachments. Its index list is only valid while no one else deletes
        /// from the same collection.
        /// </summary>
        private readonly object _removeAttachmentsLock = new object();
        /// <summary>
        /// Serializes the body of the mail sync. The already-synced check runs before this lock is
        /// taken.
        /// </summary>
        private readonly object _syncFileLock = new object();

        private readonly ICurrentMessageOperations _currentMessageOperations;
        private readonly IOutlookController _outlookController;
        private readonly IUserPropertyStore _userPropertyStore;
        private readonly IMailStore _mailStore;
        private readonly IRetryManager _retryManager;
        private readonly IGeneralUtilsFacade _generalUtilsFacade;
        #endregion

        #region Helper
        /// <summary>
        /// Writes the comma-free, '|'-joined list of server ids onto the mail. When
        /// includeExistingAttachments is true, the ids already stored are first appended to the
        /// caller's own list, skipping duplicates, so that list is changed in place. For example,
        /// stored "a|b" and new [b,c] give [b,c,a], which is saved as "b|c|a". It returns false
        /// only when resolving the store, logging or writing throws; the exception is logged, not
        /// rethrown.
        /// </summary>
        public static bool SetMelvimexAttachmentAddedPropertyValue(MailItem mail, List<string> idsOnServerToSave, MelvimexMessageId melvimexMessageId, bool doSave = false, bool includeExistingAttachments = true)
        {
            if (includeExistingAttachments)
            {
                // The stored ids are read through the same property key that this method writes.
                List<string> alreadyAddedAttachments = GetAttachmentsAddedDecryptedToMail(mail, melvimexMessageId);

                // Contains on a list makes this quadratic, but it only keeps an id from being
                // stored twice; the order is new ids first.
                if (alreadyAddedAttachments.Count > 0)
                    idsOnServerToSave.AddRange(alreadyAddedAttachments.Where(x => !idsOnServerToSave.Contains(x)));
            }
            // A null or empty list yields a null value, so GetAttachmentsPropertyValue is only
            // reached with at least one id.
            string attachmentPropertyValue = idsOnServerToSave?.Count > 0 ? GetAttachmentsPropertyValue(idsOnServerToSave) : null;

            try
            {
                // The method is static, so it resolves the property store from MelvimexCore
                // instead of using the instance field.
                var userPropertyStore = MelvimexCore.Get<IUserPropertyStore>();
                // doSave is passed through, so the mail is only saved here when the caller asks
                // for it.
                userPropertyStore.Set("x-melvimex-AddedAttachment", attachmentPropertyValue, mail, melvimexMessageId, doSave, false, false);
                MelvimexCore.Get<ILogger>().LogMessage("Added attachment-added property to mail with EntryID " + mail.EntryID + ".", ELogLevel.Info);
                return true;
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Appends each id followed by '|' and then cuts the final character. For example, [a,b]
        /// becomes "a|b|" and then "a|b". The callers in this document pass a list with at least
        /// one id.
        /// </summary>
        public static string GetAttachmentsPropertyValue(List<string> idsOnServer)
        {
            string attachmentPropertyValue = string.Empty;
            idsOnServer?.ForEach(succesfullyAddedFileId => attachmentPropertyValue += succesfullyAddedFileId + ATTACHMENT_ID_SEPARATOR);

            return attachmentPropertyValue.Substring(0, attachmentPropertyValue.Length - 1);
        }
        #endregion

        public void AddAttachmentIconToMail(IMelvimexIncomingMessage message)
        {
            if (message != null && message.Conversation?.FileCounter > 0)
            {
                MailItem outlookMailItemFromEntryId = null;
                Attachments attachments = null;
                Attachment addedAttachment = null;
                try
                {
                    // A mail store lookup by entry id. The mail, the collection and the new
                    // attachment are all released in the finally block.
                    outlookMailItemFromEntryId = _mailStore.Get(message.Identifier.EntryId);

                    attachments = outlookMailItemFromEntryId.Attachments;
                    if (attachments != null && attachments.Count == 0 && !_userPropertyStore.IsFakeAttachmentIconPlaced(outlookMailItemFromEntryId, message.MelvimexMessageId))
                    {
                        // The flag is set before the file is attached, so a throw from the add or
                        // the save below does not clear it again.
                        _userPropertyStore.SetFakeAttachmentIconPlaced(outlookMailItemFromEntryId, message.MelvimexMessageId);

                        string attachHtmlFile = GetHTMLFileForAttachmentInfo(message.Conversation.Subject, 0, false, message.Conversation.ConversationId);
                        addedAttachment = attachments.Add(attachHtmlFile, Type.Missing, Type.Missing, Type.Missing);
                        _melvimexLogReporter.LogMessage($"'Html info file' attachment ({attachHtmlFile}) created and attached, so as to make Outlook show the attachment icon. ", ELogLevel.Info);

                        // save email; if there are issues doing this, nothing to do; attachment icon just won't be shown
                        MailStateUtils.Save(outlookMailItemFromEntryId);
                    }
                }
                catch (Exception ex)
                {
                    // Info level is used because a missing icon is cosmetic, and the method never
                    // rethrows.
                    _melvimexLogReporter.LogException(ex, ELogLevel.Info, account: message.Account);
                }
                finally
                {
                    ReleaserUtils.TryRelease(outlookMailItemFromEntryId);
                    ReleaserUtils.TryRelease(attachments);
                    ReleaserUtils.TryRelease(addedAttachment);
                }
            }
        }

        /// <summary>
        /// Wraps a single path in a list and delegates to the path-based AddFilesToEmail.
        /// </summary>
        public bool AddFileToEmail(MailItem mailItem, string fileToAttach, bool doSave, bool hideAttachments = false)
        {
            return AddFilesToEmail(mailItem, new List<string> { fileToAttach }, doSave, hideAttachments);
        }

        /// <summary>
        /// Attaches each path in its own try block, so one failing file is logged and the rest are
        /// still attempted. It returns false if any add threw, and true for an empty sequence. The
        /// save happens after the loop and outside any catch, so a save failure propagates to the
        /// caller.
        /// </summary>
        public bool AddFilesToEmail(MailItem mailItem, IEnumerable<string> filesToAttach, bool doSave, bool hideAttachments = false)
        {
            var allFilesAddedSucceded = true;

            Attachments attachments = null;
            try
            {
                attachments = mailItem.Attachments;

                foreach (string fileToAttach in filesToAttach)
                {
                    Attachment attachment = null;
                    try
                    {
                        // Passes 0 as the Position argument instead of Type.Missing when
                        // hideAttachments is set; the other arguments are the same in both
                        // branches.
                        if (hideAttachments)
                            attachment = attachments.Add(fileToAttach, Type.Missing, 0, Type.Missing);
                        else
                            attachment = attachments.Add(fileToAttach, Type.Missing, Type.Missing, Type.Missing);
                    }
                    catch (Exception ex)
                    {
                        allFilesAddedSucceded = false;
                        _melvimexLogReporter.LogException(ex);
                    }
                    finally
                    {
                        // The returned Attachment is only needed to detect failure, so it is
                        // released at once.
                        ReleaserUtils.TryRelease(attachment);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(attachments);
            }

            // The save runs even when some adds failed, so the files that did attach are kept.
            if (doSave)
            {
                MailStateUtils.Save(mailItem);
            }

            return allFilesAddedSucceded;
        }

        /// <summary>
        /// Wraps a single incoming file in a list and delegates to the incoming-file overload.
        /// </summary>
        public bool AddFileToEmail(MailItem mailItem, IMelvimexIncomingFile melvimexFileToAttach, bool doSave)
        {
            return AddFilesToEmail(mailItem, new List<IMelvimexIncomingFile> { melvimexFileToAttach }, doSave);
        }

        /// <summary>
        /// Attaches incoming files by their local copies. A null sequence counts as success. Each
        /// file that is not yet Local has auto-download switched on, and the retry policy then
        /// re-evaluates whether all files are Local. Afterwards the LocalCopy paths go to the
        /// path-based overload, with hideAttachments false.
        /// </summary>
        public bool AddFilesToEmail(MailItem mailItem, IEnumerable<IMelvimexIncomingFile> melvimexFilesToAttach, bool doSave)
        {
            if (melvimexFilesToAttach == null)
            {
                return true;
            }

            foreach (var file in melvimexFilesToAttach)
            {
                if (file.Status != EIncomingFileStatus.Local)
                {
                    // The flags passed here differ from those used by CheckFileReadyToAddToMail,
                    // which passes (true, true).
                    file.SetAutoDownload(true, false);
                }
            }

            // Make sure all MelvimexFiles are local before adding them
            _retryManager.GetPolicyForResultHandling<bool>(5, true).Execute(() =>
            {
                _melvimexLogReporter.LogMessage("Waiting for the files to become local files, before proceeding with attaching them.", ELogLevel.Info);
                // This predicate is the value the result-handling policy retries on; it is
                // re-evaluated on each attempt.
                return melvimexFilesToAttach.All(f => f.Status == EIncomingFileStatus.Local);
            });

            // Materialized with ToList so the paths are read once, after the wait.
            var localpaths = melvimexFilesToAttach.Select(p => p.LocalCopy).ToList();
            return AddFilesToEmail(mailItem, localpaths, doSave);
        }

        /// <summary>
        /// A static timer shared by all instances, created lazily on first use. Its Elapsed handler
        /// is bound to the instance that created it.
        /// </summary>
        private static System.Timers.Timer _processAttachmentsOfCurrentMailQueueTimer;
        /// <summary>
        /// The quiet period in milliseconds that must pass after the last attachment event before
        /// processing runs.
        /// </summary>
        private const int EventQueueTimerIntervalInMilliseconds = 200;

        /// <summary>
        /// Debounces attachment events. Each call stops and restarts the timer, so a burst
        /// collapses into one run 200 ms after the last event. For example, three files dropped
        /// within 100 ms cause a single pass. Calls made while Outlook is sending are dropped
        /// without restarting the timer.
        /// </summary>
        private void ProcessAttachmentsOfCurrentMailQueued()
        {
            if (OutlookController.IsBusySending)
            {
                return;
            }

            if (_processAttachmentsOfCurrentMailQueueTimer == null)
            {
                _processAttachmentsOfCurrentMailQueueTimer = new System.Timers.Timer(EventQueueTimerIntervalInMilliseconds);
                _processAttachmentsOfCurrentMailQueueTimer.Elapsed += EventTimer_Elapsed;
            }

            // Stop followed by Start restarts the full interval, so a pending elapse is pushed
            // back rather than fired early.
            _processAttachmentsOfCurrentMailQueueTimer.Stop();
            _processAttachmentsOfCurrentMailQueueTimer.Start();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread by default and repeats unless
        /// stopped. Stopping first makes each start fire once.
        /// </summary>
        private void EventTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _processAttachmentsOfCurrentMailQueueTimer.Stop();
            ProcessAttachmentsOfCurrentMail();
        }


        /// <summary>
        /// Resolves the mail currently in context, processes it and releases it, whether processing
        /// succeeds or throws.
        /// </summary>
        public void ProcessAttachmentsOfCurrentMail()
        {
            _melvimexLogReporter.LogMessage("Processing attachments of Current Mail", ELogLevel.Info);

            MailItem mail = null;
            try
            {
                mail = _outlookController.GetCurrentMailFromContext(null, false);
                ProcessAttachmentsOfMail(mail);
            }
            finally
            {
                ReleaserUtils.TryRelease(mail);
            }
        }

        public void ProcessAttachmentsOfMail(MailItem mail) 
        {
            // The second argument is passed as true. A null model makes ProcessAttachments return
            // without doing anything.
            IMelvimexMessageOutlookEmail message = _currentMessageOperations.GetDraftMessageFromMail(mail, true);

            ProcessAttachments(mail, message);
        }

        /// <summary>
        /// Reconciles a draft's attachments with its model under _processAttachmentsLock. It builds
        /// counts of the model's files that were not attached via the add-in, grouped by
        /// identifier, and groups the mail's non-embedded attachments by identifier. Inline CID
        /// images are recorded as embedded. A group whose identifier is unknown to the model, or
        /// whose count differs from it, has its model files removed and each attachment is re-added
        /// through AddAttachmentToMail. Model identifiers left unmatched at the end are removed,
        /// and CheckFiles then restarts stalled uploads.
        /// </summary>
        public void ProcessAttachments(MailItem mail, IMelvimexMessageOutlookEmail message, bool forceUpdate = false)
        {
            // forceUpdate lets a caller run the pass while Outlook is busy sending, which the
            // event-driven path never does.
            if (!forceUpdate && OutlookController.IsBusySending)
            {
                _melvimexLogReporter.LogMessage("Cannot process attachments when Outlook is busy sending...", ELogLevel.Info);
                return;
            }

            // Only models with MonitoringEnabled exactly true are processed; a null model or a
            // false or null flag returns here.
            if (mail == null || message?.MonitoringEnabled != true)
                return;

            lock (_processAttachmentsLock)
            {
                List<IAttachmentExtended> attachmentsExtendedInMail = null;
                Attachments mailAttachments = null;

                try
                {
                    // The dictionary counts model files per identifier. For example, two model
                    // files that share the identifier of "a.pdf" give {a.pdf: 2}. Files attached
                    // via the add-in are excluded, because they have no Outlook attachment to
                    // match.
                    Dictionary<IMelvimexFileIdentifier, int> melvimexAttachmentsInMessage = message.MessageFiles.Files.Where(f => !f.IsAttachedViaMelvimex).GroupBy(f => f.Identifier).ToDictionary(s => s.Key, s => s.Count());

                    // Collects, per identifier, every mail attachment that carries it, so
                    // duplicates can be counted against the model.
                    Dictionary<Internal.Models.Interfaces.IMelvimexFileIdentifier, List<IAttachmentExtended>> melvimexIdsToAddToMessage = new Dictionary<Internal.Models.Interfaces.IMelvimexFileIdentifier, List<IAttachmentExtended>>();

                    mailAttachments = mail.Attachments;
                    // Passing true asks GetAttachmentInfo to update attachment ids while reading.
                    attachmentsExtendedInMail = GetAttachmentsExtended(mailAttachments, true);

                    // If two entries report equal Info, the list is read once more. This is a
                    // single second read, not a loop until the duplicates disappear.
                    if (attachmentsExtendedInMail.Select(x => x.Info).GroupBy(x => x).Where(g => g.Count() > 1).Select(y => y.Key).Any())
                        attachmentsExtendedInMail = GetAttachmentsExtended(mailAttachments, true);

                    foreach (IAttachmentExtended attachmentExt in attachmentsExtendedInMail)
                    {
                        // One unreadable attachment aborts the whole pass. The return leaves the
                        // try, so the finally block still releases everything, but CheckFiles is
                        // not reached.
                        if (attachmentExt.Info.HasErrors)
                        {
                            _melvimexLogReporter.LogMessage($"Attachment with {nameof(attachmentExt.Info.Identifier)}.{nameof(attachmentExt.Info.Identifier.Name)} {attachmentExt.Info.Identifier.Name} is not accessible yet. Aborting checking attachments..", ELogLevel.Info);
                            return;
                        }

                        // Identifiers already recorded as embedded are skipped entirely, so inline
                        // images never enter the counting below.
                        if (!message.MessageFiles.EmbeddedFiles.Contains(attachmentExt.Info.Identifier))
                        {
                            bool attachmentAlreadyPartOfMessage = message.MessageFiles.Files.Any(f => f.Identifier.Equals(attachmentExt.Info.Identifier));
                            // A new attachment with a content id is checked against the HTML body.
                            // If it is an inline image, it is marked embedded, recorded on the
                            // model and left out of the groups.
                            if (!attachmentAlreadyPartOfMessage && attachmentExt.Attachment.HasCID())
                            {

                                // Plain-text and RTF mails pass a null body to the inline-image
                                // check.
                                var mailBody = mail.BodyFormat == OlBodyFormat.olFormatHTML ? mail.HTMLBody : null;

                                if (MailItemUtils.IsAttachmentInlineImage(mailBody, attachmentExt))
                                {
                                    attachmentExt.IsEmbedded = true;
                                    message.MessageFiles.AddAsEmbedded(attachmentExt.Info.Identifier);
                                    continue;
                                }
                            }
                            else if(!attachmentAlreadyPartOfMessage)
                            {
                                attachmentExt.IsEmbedded = false;
                            }

                            // Creates the group on first sight so that later attachments with the
                            // same identifier join it.
                            if (!melvimexIdsToAddToMessage.ContainsKey(attachmentExt.Info.Identifier))
                            {
                                melvimexIdsToAddToMessage[attachmentExt.Info.Identifier] = new List<IAttachmentExtended>();
                            }

                            melvimexIdsToAddToMessage[attachmentExt.Info.Identifier].Add(attachmentExt);
                        }
                    }

                    if (melvimexIdsToAddToMessage.Count > 0)
                    {
                        foreach (KeyValuePair<IMelvimexFileIdentifier, List<IAttachmentExtended>> newAttachments in melvimexIdsToAddToMessage)
                        {
                            // First tries an exact identifier match against the model's counted
                            // identifiers.
                            IMelvimexFileIdentifier key = melvimexAttachmentsInMessage.Keys.FirstOrDefault(key => key.Equals(newAttachments.Key));

                            // Sometimes attachments are added to an 'out' email before Melvimex knows the ID of the attachment (e.g. when sending a regular email).
                            // In this case we try to find a file with a known ID that matches the Name and Size of the new attachment
                            if (key == null)
                            {
                                // The fallback applies only when the attachment has no ID yet. It
                                // takes the first model identifier that has an ID, the same name,
                                // and either the same size or an attachment size of 0. For
                                // example, an attachment ("", "report.pdf", 0) matches a model key
                                // ("x", "report.pdf", any size).
                                key = melvimexAttachmentsInMessage.Keys.FirstOrDefault(key => string.IsNullOrWhiteSpace(newAttachments.Key.ID)
                                                                                                && !string.IsNullOrWhiteSpace(key.ID)
                                                                                                && key.Name == newAttachments.Key.Name
                                                                                                && (key.Size == newAttachments.Key.Size || newAttachments.Key.Size == 0) );
                            }

                            // When the counts agree, nothing is added. Otherwise the group is
                            // rebuilt. For example, the model holds 1 file for an identifier but
                            // the mail has 2 attachments with it, so the model's file is removed
                            // and both attachments are added again.
                            if (key == null || (melvimexAttachmentsInMessage[key] != newAttachments.Value.Count))
                            {
                                //There were more files with the same MelvimexIdentifier as the melvimexIdsToAddToMessage
                                //Removing these files from the message so the correct amount (and types) of files will be attached to and mail
                                if (key != null)
                                {
                                    _melvimexLogReporter.LogMessage($"Amount of files in MelvimexMessage does not match. Will remove files for MelvimexIdentifier with ID {key.ID} from message", ELogLevel.Info);
                                    message.MessageFiles.RemoveFiles(key);
                                }

                                var mailBody = mail.BodyFormat == OlBodyFormat.olFormatHTML ? mail.HTMLBody : null;

                                foreach (IAttachmentExtended attachment in newAttachments.Value)
                                {
                                    // Both null and false pass this test; only attachments already
                                    // known to be embedded are skipped.
                                    if (attachment.IsEmbedded != true)
                                    {
                                        // Taking the attachment out of the list keeps the finally
                                        // block from releasing it. Ownership moves to
                                        // AddAttachmentToMail, which releases it itself because
                                        // disposeAttachmentAfterUse defaults to true.
                                        attachmentsExtendedInMail.Remove(attachment);

                                        // This method does not observe the result; the delegate
                                        // always reports a completed task, whatever
                                        // AddAttachmentToMail returns.
                                        Melvimex.OfficePlugin.Utils.GeneralAddinUtils.RunAndForget(() => {
                                            AddAttachmentToMail(message, attachment);
                                            return Task.CompletedTask;
                                        });
                                    }
                                }
                            }

                            // Matched identifiers leave the count dictionary, so only identifiers
                            // with no attachment in the mail remain for the loop below.
                            if (key != null)
                            {
                                melvimexAttachmentsInMessage.Remove(key);
                            }
                        }
                    }

                    // Any remaining MelvimexAttachments, should be removed
                    foreach (IMelvimexFileIdentifier id in melvimexAttachmentsInMessage.Select(f => f.Key))
                    {
                        // For example, if the model holds "b.docx" but the mail no longer has that
                        // attachment, every model file with that identifier is removed.
                        _melvimexLogReporter.LogMessage($"Removing all files that do not have a corresponding attachment for file with Identifier.Name {id.Name}", ELogLevel.Info);
                        message.MessageFiles.RemoveFiles(id);
                    }
                }
                finally
                {
                    // Released in the finally block, so an early return or an exception still
                    // frees the collection.
                    ReleaserUtils.TryRelease(mailAttachments);

                    // Releases the COM attachments still in the list; those handed to
                    // AddAttachmentToMail were removed from it earlier.
                    if (attachmentsExtendedInMail is not null)
                        foreach (var attch in attachmentsExtendedInMail)
                            ReleaserUtils.TryRelease(attch.Attachment);
                }

                // Runs inside the lock after the reconciliation, so the restarted uploads see the
                // updated model.
                CheckFiles(message, mail);
            }
        }

        /// <summary>
        /// Adds and removes both lead to the same debounced rescan of the whole current mail. The
        /// passed attachment is not inspected, so the order of events does not matter.
        /// </summary>
        public void OnAttachmentAdd(Attachment attachment)
        {
            ProcessAttachmentsOfCurrentMailQueued();
        }

        public void OnAttachmentRemove(Attachment attachment)
        {
            ProcessAttachmentsOfCurrentMailQueued();
        }

        /// <summary>
        /// Runs only when fromMessage is the very object held as CurrentDraftMessage; the ==
        /// comparison here is by reference. When a file leaves the model, its Outlook attachment is
        /// removed from the mail by the identifier's string form.
        /// </summary>
        public void RemoveAttachmentFromModel(IMelvimexMessageOutlookEmail fromMessage, IMelvimexFile file)
        {
            if (_currentMessageOperations.CurrentDraftMessage == fromMessage)
            {
                if(file != null)
                {
                    // Files attached via Melvimex have no attachment in the mail, so only the
                    // others are removed from it.
                    IMelvimexFileIdentifier identifier = file.IsAttachedViaMelvimex ? null : file.Identifier;

                    if (identifier != null)
                    {
                        MailItem mail = null;
                        try
                        {
                            // The mail is looked up by the model's message id and released in the
                            // finally block. An exception from the lookup or the removal
                            // propagates after the release.
                            mail = _currentMessageOperations.GetCurrentMailFromContext(fromMessage.MelvimexMessageId, true);

                            // make sure that the attachment in the mail is also removed, when this file was removed from the message
                            mail.RemoveAttachments(identifier.ToString());
                        }
                        finally
                        {
                            ReleaserUtils.TryRelease(mail);
                        }
                    }
                }
            }
        }

        #region attachment helpers

        /// <summary>
        /// Wraps each attachment of the collection with its AttachmentInfo. It walks from Count
        /// down to 1, because Outlook collections are 1-based, so the result is in reverse order.
        /// OLE and by-web-reference attachments are left out. The wrapped Attachment objects are
        /// not released here; the caller must release each one, as ProcessAttachments does.
        /// </summary>
        protected List<IAttachmentExtended> GetAttachmentsExtended(Attachments attachments, bool updateAttachmentIds = false)
        {
            var attachmentsExtension = new List<IAttachmentExtended>();
            for (int i = attachments.Count; i > 0; i--)
            {
                // Cannot "ReleaseSafe" because it's used more hen once!
                Attachment attachment = attachments[i];

                var attachmentType = attachment.Type;
                if (attachmentType == OlAttachmentType.olOLE || attachmentType == OlAttachmentType.olByWebReference)
                {
                    continue;
                }

                attachmentsExtension.Add(new AttachmentExtended(attachment, attachment.GetAttachmentInfo(updateAttachmentIds)));
            }

            return attachmentsExtension;
        }

        /// <summary>
        /// Splits the stored property on '|' and drops empty pieces. For example, "a||b" gives [a,
        /// b]. A missing, empty or whitespace value gives an empty list, never null.
        /// </summary>
        private static List<string> GetAttachmentsAddedDecryptedToMail(MailItem mail, MelvimexMessageId melvimexMessageId)
        {
            string addedAttachments = MelvimexCore.Get<IUserPropertyStore>().Get("x-melvimex-AddedAttachment", mail, melvimexMessageId);

            return string.IsNullOrWhiteSpace(addedAttachments)
            ? new List<string>()
            : addedAttachments.Split(new char[] { ATTACHMENT_ID_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }



        /// <summary>
        /// Adds one mail attachment to the model's files. It returns true when nothing more is
        /// needed: an OLE attachment, an embedded attachment, a file added, or a file already
        /// present or over the limit. It returns false for a null attachment, missing or unreadable
        /// info, a highly confidential model, or any exception. The attachment is released at the
        /// end unless disposeAttachmentAfterUse is false.
        /// </summary>
        private bool AddAttachmentToMail(IMelvimexMessageOutlookEmail message, IAttachmentExtended attachmentExt, bool disposeAttachmentAfterUse = true)
        {
            Attachment attachment = attachmentExt.Attachment;
            try
            {
                if (attachment == null)
                {
                    _melvimexLogReporter.LogMessage("Not adding attachment to mail because it was null.", ELogLevel.Info);
                    return false;
                }

                // OLE attachments count as handled without being recorded in the model.
                if (attachment.Type == OlAttachmentType.olOLE)
                {
                    return true;
                }

                // Uses the info gathered during the scan when present, and otherwise reads it
                // again from the attachment.
                AttachmentInfo attachmentInfo = attachmentExt?.Info ?? attachment.GetAttachmentInfo();
                if (attachmentInfo == null)
                {
                    _melvimexLogReporter.LogMessage("AttachmentInfo is null.", ELogLevel.Info);
                    return false;
                }

                if (attachmentInfo.HasErrors)
                {
                    _melvimexLogReporter.LogMessage($"Attachment with {nameof(attachmentInfo.Identifier)}.{nameof(attachmentInfo.Identifier.Name)} {attachmentInfo.Identifier.Name} is not accessible yet.", ELogLevel.Info);
                    return false;
                }

                // A value decided earlier in ProcessAttachments wins. Only a null value falls back
                // to the attachment check, which receives the inverse of SendWithMelvimex.
                var isAttachmentEmbedded = attachmentExt.IsEmbedded ?? attachment.IsAttachmentEmbedded(!message.SendWithMelvimex, attachmentExt.Info);
                if (isAttachmentEmbedded)
                {
                    // Embedded attachments are recorded only by identifier and never copied as
                    // files.
                    message.MessageFiles.AddAsEmbedded(attachmentInfo.Identifier);
                    return true;
                }

                // Highly confidential models take no attachments as files, and the method reports
                // this as a failure.
                if (message is null || message.IsHighlyConfidentialMessage)
                {
                    _melvimexLogReporter.LogMessage($"Not adding attachment with {nameof(AttachmentInfo.Identifier)}.{nameof(attachmentInfo.Name)} '{attachmentInfo.Name}'. The message is a highly confidential. (isAttachmentEmbedded: {isAttachmentEmbedded})", ELogLevel.Info);
                    return false;
                }

                try
                {
                    _melvimexLogReporter.LogMessage($"Start adding attachment with {nameof(AttachmentInfo.Identifier)}.{nameof(attachmentInfo.Name)} '{attachmentInfo.Name}'. (isAttachmentEmbedded: {isAttachmentEmbedded})", ELogLevel.Info);

                    // The finally block below resets this flag on every path, including the early
                    // return when the file was not added.
                    message.StopPropertyUpdates = true;

                    // Reading the attachment's file path is retried up to SYNC_MAX_RETRIES times
                    // by the retry policy.
                    var attachmentPath = MelvimexCore.Get<IRetryManager>().GetPolicyForResultHandling<string>(SYNC_MAX_RETRIES).Execute(() => attachment.GetFilePath(attachmentExt.Info));

                    // A null result is treated as success, because, per the log text, the file is
                    // already present or the count limit of 50 is reached.
                    IMelvimexFile fileAdded = message.MessageFiles.AddFileByPath(attachmentInfo.Identifier, attachmentPath, true, false, attachmentInfo.MimeType);

                    if (fileAdded == null)
                    {
                        _melvimexLogReporter.LogMessage($"Attachment with {nameof(AttachmentInfo.Identifier)}.{nameof(attachmentInfo.Name)} '{attachmentInfo.Name}' is already added, or maximum number 50 of attachments reached. ", ELogLevel.Info);

                        return true;
                    }

                    _melvimexLogReporter.LogMessage($"Finished adding attachment with {nameof(AttachmentInfo.Identifier)}.{nameof(attachmentInfo.Name)} '{attachmentInfo.Name}' and path {fileAdded.Path}", ELogLevel.Info);
                }
                catch (Exception ex)
                {
                    // This inner catch covers the path lookup and the model update; the outer
                    // catch covers the checks before them.
                    _melvimexLogReporter.LogError($"Could not add attachment for with Identifier.Name '{attachmentInfo?.Name}'", ex, account: message?.Account);
                    return false;
                }
                finally
                {
                    message.StopPropertyUpdates = false;
                }
                // any property updates whilst adding melvimex files to an outlook message would break the melvimex state


                return true;
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogError("Could not add attachment: " + ex.Message, ex, account: message?.Account);
                return false;
            }
            finally
            {
                // With the default true, the attachment handed over by ProcessAttachments is
                // released here, after the work in the background.
                if (disposeAttachmentAfterUse)
                    ReleaserUtils.TryRelease(attachment);
            }
        }

        /// <summary>
        /// Restarts uploads for secured model files that were not attached via the add-in and
        /// report CanRetry. For each such file it scans the mail's attachments from last to first.
        /// Every attachment whose identifier matches has its file path read (retried 5 times) and
        /// passed to RestartUploading. An exception ends the scan for that file only; it is logged
        /// and the next file is tried.
        /// </summary>
        private void CheckFiles(IMelvimexMessageOutlookEmail message, MailItem currentItem)
        {
            foreach (IMelvimexFile melvimexFile in message.MessageFiles.Files.Where(f => !f.IsAttachedViaMelvimex && f.Secured && f.CanRetry))
            {
                Attachments attachments = null;
                try
                {
                    attachments = currentItem.Attachments;
                    for (int cur = attachments.Count; cur > 0; cur--)
                    {
                        Attachment attachment = null;
                        try
                        {
                            // The collection is read again for each model file, so the work grows
                            // with files times attachments, each with an info read.
                            attachment = attachments[cur];

                            if (attachment.Type == OlAttachmentType.olOLE)
                            {
                                continue;
                            }

                            // getting attachment info takes some time for large files
                            var attachmentInfo = attachment.GetAttachmentInfo();
                            if (melvimexFile.Identifier.Equals(attachmentInfo.Identifier))
                            {
                                _melvimexLogReporter.LogMessage("Restarting file upload for file with MelvimexIdentifier.Name " + melvimexFile.Identifier.Name, ELogLevel.Info);
                                // This policy call passes false as its second argument, while the
                                // one in AddFilesToEmail passes true.
                                var attachmentPath = MelvimexCore.Get<IRetryManager>().GetPolicyForResultHandling<string>(5, false).Execute(() => attachment.GetFilePath(attachmentInfo));
                                melvimexFile.RestartUploading(attachmentPath);
                            }
                        }
                        finally
                        {
                            ReleaserUtils.TryRelease(attachment);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _melvimexLogReporter.LogException(ex, account: message?.Account);
                }
                finally
                {
                    ReleaserUtils.TryRelease(attachments);
                }
            }
        }
        #endregion

        #region GetMelvimexFilesToAdd and GetFileToAdd

        /// <summary>
        /// Builds the HTML info file from an incoming file's name, size, link flag and conversation
        /// id. It returns null and logs when anything throws, including a null Conversation.
        /// </summary>
        private string GetHTMLFileForAttachmentInfo(IMelvimexIncomingFile incomingFile)
        {
            try
            {
                _melvimexLogReporter.LogMessage("Creating 'html info file' for file '" + incomingFile.Name + "'. ", ELogLevel.Info);
                return GetHTMLFileForAttachmentInfo(incomingFile.Name, incomingFile.Size, incomingFile.AddFileAsHtmlLinkToDecryptedMessage, incomingFile.Conversation.ConversationId);
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Writes an HTML file into a fresh GUID-named folder under the temp path. The file holds
        /// the placeholder block and the message footer, and the method returns its path, or null
        /// after logging a warning. The GUID folder means that equal names from different calls
        /// never collide.
        /// </summary>
        private string GetHTMLFileForAttachmentInfo(string fileName, double fileSizeInBytes, bool isOriginalFileTooBigToAdd, string conversationId)
        {
            try
            {
                var tempfolder = System.IO.Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                var invalidFileNameChars = Path.GetInvalidFileNameChars();

                // With size 0 and the too-big flag both set, the placeholder is left out and the
                // file holds only the footer.
                var htmlForAttachmentPlaceholder = fileSizeInBytes == 0 && isOriginalFileTooBigToAdd ? "" : GetHtmlForAttachmentPlaceholder(fileName, fileSizeInBytes, isOriginalFileTooBigToAdd, conversationId);

                if (invalidFileNameChars != null && invalidFileNameChars.Any())
                {
                    // Each invalid file-name character is removed, not replaced. For example,
                    // "Q1:plan" becomes "Q1plan.html" on Windows, where ':' is invalid.
                    invalidFileNameChars.ToList().ForEach(x => fileName = fileName.Replace(x.ToString(), ""));
                }

                // The path is built before the folder exists. The folder is created on the next
                // line, before the file is written.
                string htmlFileToCreate = GeneralUtils.CreatePathWithMaxLength(tempfolder, fileName + ".html");
                GeneralUtils.CreateFolderAndCheckPermissions(tempfolder);

                // create HTML that is to be attached to email in the 'info html file'
                var htmlContent = "<html><body>";
                htmlContent += $"{htmlForAttachmentPlaceholder}";
                htmlContent += MelvimexIncomingConversationWrapper.GetMelvimexMessageFooterHtml(conversationId);
                htmlContent += "</body></html>";

                // WriteAllText creates or overwrites the file and writes with UTF-8 encoding.
                File.WriteAllText(htmlFileToCreate, htmlContent);

                return htmlFileToCreate;
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Warning, account: null);
                return null;
            }

        }

        /// <summary>
        /// Returns the HTML block shown for a file, with its name, an optional too-large note, and
        /// a link to the conversation in the web app whose base address comes from configuration.
        /// The size is shown in MB rounded to two places. For example, 1,572,864 bytes gives 1.5
        /// mb. The texts come from localized resources.
        /// </summary>
        private string GetHtmlForAttachmentPlaceholder(string fileName, double fileSizeInBytes, bool isOriginalFileTooBigToAdd, string conversationId)
        {
            var attachmentTooLargeForAdding = isOriginalFileTooBigToAdd ? ResourceProvider.GetString("melvimexAttachmentToLargeForAdding_Text", true) : "";
            var attachmentLinkText = ResourceProvider.GetString("melvimexAttachmentMessageLink", true);
            // Divides by 1024 squared, so the value is in mebibytes, labelled "mb" below.
            double sizeInMb = fileSizeInBytes / Math.Pow(1024, 2);
            // The name is HTML-encoded, so characters such as '<' or '&' in a file name cannot
            // break the markup. It is used both as text and as link text.
            fileName = System.Net.WebUtility.HtmlEncode(fileName);
#pragma warning disable S1192 // Avoid repeating strings as this is HTML
            string htmlForAttachmentPlaceholder = $@"
            <div style ='font-family: Segoe UI; font-size:12px;'>{fileName} {attachmentTooLargeForAdding}</div><br>
            <div style ='border: 1px solid #a1a1a1; font-family: Segoe UI; padding: 10px 10px; border-radius: 5px; width: 300; -moz-border-radius: 5px; -webkit-border-radius: 5px;'>
                <div style='font-size: 16px;'><a style='color: #757575; text-decoration: none' href='{SystemConfigurationFacade.CurrentValue.MelvimexWebApp}conversations/view/{conversationId}' , target='_blank'>{fileName}</a></div>
                <div style='font-size: 12px;'><a style='color: #00A9E0; text-decoration: none' href='{SystemConfigurationFacade.CurrentValue.MelvimexWebApp}conversations/view/{conversationId}' , target='_blank'>{attachmentLinkText}</a> | {Math.Round(sizeInMb, 2)} mb</div>
            </div>
            <br>
            ";
#pragma warning restore S1192 // String literals should not be duplicated
            return htmlForAttachmentPlaceholder;
        }

        #endregion

        /// <summary>
        /// This method remove attachments from an already Synced Mail and saves it to the server
        /// </summary>
        public bool RemoveAttachmentsFromSyncedMail(MailItem mail, IMelvimexIncomingMessage incoming, Dictionary<string, int> filesToRemove = null, bool saveMail = false)
        {
            // Removes all attachments of a synced mail when filesToRemove is null, or only the
            // named ones otherwise. When any were removed, both added-attachment properties are
            // cleared, so the next sync treats the mail as having none. The mail is saved only
            // when saveMail is true. Exceptions are logged as warnings, and the return value tells
            // whether anything was removed before the failure.
            Attachments attachments = null;
            bool removedAttachments = false;
            try 
            {
                attachments = mail.Attachments;
                removedAttachments = RemoveAttachments(attachments, filesToRemove);

                if (removedAttachments)
                {
                    // Clearing the placeholder property along with the added list keeps the later
                    // checks in AddAttachmentToIconToMail and AddFilesToMail from trusting stale
                    // ids.
                    List<string> propertyValuesToRemove = new List<string> { "x-melvimex-AddedAttachment", "x-melvimex-AddedPlaceholderAttachment" };
                    _userPropertyStore.Remove(propertyValuesToRemove, mail, incoming.MelvimexMessageId, saveMail);
                }

                // If the attachments are removed, because the mail has been mailstubbed due to a revoke, the mail will NOT be saved
                // Returning 'mailNeedsSaving' to indicate to caller (SyncMelvimexFilesWithMailAttachments), becomes 'needsSaving', that the mail has not been saved
                if (saveMail & removedAttachments)
                {
                    // The revoke path in the sync passes saveMail false and saves later itself,
                    // through needsSaving.
                    MailStateUtils.Save(mail);
                }
            }
            catch(Exception ex)
            {
                _melvimexLogReporter.LogException(ex, Melvimex.Common.Types.ELogLevel.Warning);
            }
            finally
            {
                ReleaserUtils.TryRelease(attachments);
            }

            return removedAttachments;
        }

        /// <summary>
        /// This method removes attachments. This method does NOT save the mail
        /// </summary>
        private bool RemoveAttachments(Attachments attachments, Dictionary<string, int> filesToRemove = null)
        {
            // Removes attachments under _removeAttachmentsLock, in two passes. The first pass
            // collects the 1-based indexes to delete, and the second deletes them from the highest
            // index down. Deleting forward would shift later items: with indexes [1,3], deleting 1
            // first would move the third attachment to 2. The mail is not saved here.
            lock (_removeAttachmentsLock)
            {
                bool removedAttachments = false;

                try
                {
                    // The event suppression scope covers both passes and ends when disposed, even
                    // on exceptions.
                    using (AddinCallWrapper.SkipAllEvents())
                    {
                        int numberOfAttachmentsInMail = attachments.Count;
                        List<int> attachementToRemoveList = new List<int>();

                        for (int i = 1; i <= numberOfAttachmentsInMail; i++)
                        {
                            Attachment attachment = null;
                            try
                            {
                                // With no name counts, every index is taken and no attachment is
                                // opened.
                                if (filesToRemove == null)
                                {
                                    attachementToRemoveList.Add(i);
                                    continue;
                                }

                                attachment = attachments[i];


                                var attachmentName = attachment.FileName;
                                // A name missing from the dictionary leaves the count at 0. The
                                // counts are decremented in the caller's dictionary, so it is
                                // consumed. For example, with {"a.pdf": 1} and two attachments
                                // named a.pdf, only the first index is taken.
                                filesToRemove.TryGetValue(attachmentName, out var filesLeftToRemove);

                                // In a meeting invite, a base64 'placeholder' attachments is added. This attachment can be considered a part of the body.
                                // These attachments with name starting with '~WRD' wil be filtered out when decrypted message has files added (i.e. in filesToRemove). Don't add  
                                // attachments with name '~WRD' as they might otherwise be removed in next iteration, when an actual attachment is removed with the same name
                                if (filesLeftToRemove > 0 || attachmentName.StartsWith("~WRD"))
                                {
                                    // Names starting with "~WRD" are always taken, whether or not
                                    // they appear in the dictionary, and their counts are not
                                    // touched unless listed.
                                    attachementToRemoveList.Add(i);

                                    if (filesToRemove.ContainsKey(attachmentName))
                                    {
                                        filesToRemove[attachmentName]--;
                                    }
                                }

                                continue;
                            }
                            finally
                            {
                                ReleaserUtils.TryRelease(attachment);
                            }
                        }

                        if (attachementToRemoveList.Count > 0)
                        {
                            // Deleting from the highest collected index keeps the remaining lower
                            // indexes pointing at the intended attachments.
                            for (int indexOfAttachmentToDelete = attachementToRemoveList.Count - 1; indexOfAttachmentToDelete >= 0; indexOfAttachmentToDelete--)
                            {
                                Attachment attachment = null;
                                try
                                {
                                    int indexOfAttachment = attachementToRemoveList[indexOfAttachmentToDelete];
                                    attachment = attachments[indexOfAttachment];
                                    attachment.Delete(); //the can be deleted; sometimes the mail gets a stream with the same name again
                                                         //https://stackoverflow.com/questions/12542728/outlook-generated-stream-name-is-visible-in-mail-attachments-after-deletion-in-p
                                    
                                    _melvimexLogReporter.LogMessage($"Removed attachment {indexOfAttachmentToDelete}, mail currently has {attachments.Count} attachments left", ELogLevel.Info);
                                    removedAttachments = true;
                                }
                                finally
                                {
                                    ReleaserUtils.TryRelease(attachment);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _melvimexLogReporter.LogException(ex, ELogLevel.Warning);
                }

                // This line runs after the catch, so the count is logged even when a deletion
                // failed.
                _melvimexLogReporter.LogMessage($"Mail currently has {attachments.Count} attachments left", ELogLevel.Info);
                return removedAttachments;
            }
        }

        /// <summary>
        /// Checks the files smallest first, keeping a running total. Once the total passes 90% of
        /// the configured maximum, that file and every later, larger one are flagged to be added as
        /// HTML links. For example, with a maximum of 20 and files of 5, 8 and 10, the totals are
        /// 5, 13 and 23, so only the third becomes a link. The first file that is not ready returns
        /// false, and later files are neither flagged nor downloaded in that pass.
        /// </summary>
        private bool CheckFilesReadyToAddToMail(IEnumerable<IMelvimexIncomingFile> filesToAttachToMail, bool downloadFileIfNotYetDone = false)
        {
            double totalSizeToAttachInMB = 0;
            foreach (IMelvimexIncomingFile fileToAdd in filesToAttachToMail.OrderBy(f => f.Size))
            {
                totalSizeToAttachInMB += fileToAdd.FileSizeInMb;
                // The flag is reassigned on every pass, so a file flagged earlier can be cleared
                // when the set of files shrinks.
                fileToAdd.AddFileAsHtmlLinkToDecryptedMessage = totalSizeToAttachInMB > (SystemConfigurationFacade.CurrentValue.MaxSizeForAttachmentsToAttachToMail * 0.90);

                if (!CheckFileReadyToAddToMail(fileToAdd, downloadFileIfNotYetDone))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A file is ready when it is Local or flagged as a link, because a link needs no local
        /// copy. Otherwise, when downloadFileIfNotYetDone is set, a download is started unless one
        /// is already running, and the method still returns false, so the sync waits for the next
        /// call.
        /// </summary>
        private bool CheckFileReadyToAddToMail(IMelvimexIncomingFile fileToAdd, bool downloadFileIfNotYetDone = false)
        {
            if (fileToAdd.Status != EIncomingFileStatus.Local && !fileToAdd.AddFileAsHtmlLinkToDecryptedMessage)
            {
                if (downloadFileIfNotYetDone)
                {
                    if (fileToAdd.Status != EIncomingFileStatus.Local && fileToAdd.Status != EIncomingFileStatus.Downloading)
                    {
                        fileToAdd.SetAutoDownload(true, true);
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds attachments to a Melvimex-mail with the same name/size as matching melvimex files. 
        /// Melvimex-mail is fetched by the specified mail EntryId or the incoming EntryId
        /// When files are already added, this method will sync the attachments in such a way to match the amount and content of the incoming MelvimexFiles
        /// </summary>
        /// <param name="forceRefresh">Forces refresh of files, so existing decrypted files will be removed and decrypted files will be readded</param>
        public void SyncMelvimexFilesWithIncomingMailAttachments(IMelvimexIncomingMessage incoming, bool attachFilesFromAllMessages = false, bool forceRefresh = false)
        {
            // Delays the sync by two seconds. The entry id comes from the incoming message, and
            // forceRefresh is passed on.
            Melvimex.OfficePlugin.Utils.GeneralAddinUtils.DelayedStart(
                () => SyncMelvimexFilesWithMailAttachments(incoming, incoming.Identifier.EntryId, null, forceRefresh, 0)
            , TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Fetches the mail (melvimex-) that needs to be synced and calls the syncing method
        /// </summary>
        private void SyncMelvimexFilesWithMailAttachments(IMelvimexIncomingMessage? incoming = null, string? mailEntryIdToAddFilesTo = null, IEnumerable<IMelvimexIncomingFile>? filesToAttach = null, bool forceRefresh = false, int retryCounter = 0)
        {
            // An explicit entry id wins over the incoming message's own.
            string entryId = mailEntryIdToAddFilesTo ?? incoming.Identifier.EntryId;
            MailItem mailItem = null;
            try
            {
                // A mail the store cannot find ends the sync quietly, with no retry scheduled.
                mailItem = _mailStore.Get(entryId);
                if (mailItem == null)
                {
                    return;
                }
                // This path passes attachFilesFromAllMessages as false, so only this message's
                // files are used.
                SyncMelvimexFilesWithMailAttachments(mailItem, incoming, filesToAttach, false, forceRefresh, retryCounter);
            }
            finally
            {
                ReleaserUtils.TryRelease(mailItem);
            }
        }

        /// <summary>
        /// This method syncs an (already retrieved) mailItem has attachments matching the files on a Melvimex Message
        /// </summary>
        private void SyncMelvimexFilesWithMailAttachments(MailItem mailItem = null, IMelvimexIncomingMessage? incoming = null, IEnumerable<IMelvimexIncomingFile>? filesToAttach = null, bool attachFilesFromAllMessages = false, bool forceRefresh = false, int retryCounter = 0) 
        {

            // The check reads the mail's own EntryID, while success below is recorded under
            // incoming.Identifier.EntryId. The subject is logged as a SHA-256 hash, not in clear
            // text.
            if (!forceRefresh && !string.IsNullOrWhiteSpace(mailItem.EntryID)  && _mailentryIdsWithSuccessfullAddedAttachments.Contains(mailItem.EntryID))
            {
                // The mail has already been succesfully synced
                _melvimexLogReporter.LogMessage("Mail with subject '" + _generalUtilsFacade.CalculateSHA256Hash(mailItem.Subject) + "' is already succesfully synced", ELogLevel.Info);
                return;
            }

            // Everything from choosing the files to scheduling a retry runs under _syncFileLock.
            lock (_syncFileLock)
            {
                List<long> melvimexMessageIdsInSentMail = new List<long>();
                // Collects the ids of every conversation message that is neither revoked nor
                // deleted, so their files can all be attached.
                if (attachFilesFromAllMessages)
                {
                    // Get all files of all messages in the conversation (including files of other Messages)
                    foreach (ConversationMessageResponse msgResponse in incoming.Conversation.Messages)
                    {
                        if (msgResponse.Revoked || msgResponse.Deleted)
                            continue;

                        melvimexMessageIdsInSentMail.Add(msgResponse.Id);
                    }
                }
                else
                {
                    // Otherwise only this message's index is used.
                    melvimexMessageIdsInSentMail = new List<long> { incoming.MessageIndex };
                }

                if (filesToAttach == null)
                {
                    // ToList fixes the file set once, so the checks, the adds and any scheduled
                    // retry all see the same files.
                    filesToAttach = incoming.GetFilesOfIncomingMessage(melvimexMessageIdsInSentMail).ToList();
                }

                // Only continue, when ALL files are locally available. This method will be called again, when a new file is downloaded
                if (!CheckFilesReadyToAddToMail(filesToAttach, true))
                {
                    // Queues the message once per identifier, so that a later download can resume
                    // the sync.
                    if (incoming != null && !_currentMessageOperations.IncomingMessagesAddDecryptedFiles.Any(m => m.Identifier.Equals(incoming.Identifier)))
                    {
                        _currentMessageOperations.IncomingMessagesAddDecryptedFiles.Add(incoming);
                    }

                    return;
                }

                _melvimexLogReporter.LogMessage("SyncMelvimexFilesWithMailAttachments: Sync START", ELogLevel.Info);
                bool hasCriticalErrors = false;
                // needsSaving collects every change made below, so the mail is saved at most once
                // per pass.
                bool needsSaving = false;
                bool filesSuccesfullyAddedToMail = false;
                // Set to false only for a revoked message whose files must not be shown.
                bool filesNeedAdding = true;
                // In some cases, a revoke leaves an actual email. The email, can be fully sanitized to no longer contain attachments. This email will now not be marked as synced.
                // The revoke repeately triggers a new attempt to sync the attachments, and will retry up to the max amount of retries. Afterward, the parent will not be found by SyncMessagesEntitiesAsync().
                // However, it doesnt help, because this email will not be synced when the user selects the email either
                if (incoming != null)
                {
                    // Looks up this message's own entry in the conversation to read its revoked
                    // state.
                    var incomingMessage = incoming.Conversation.Messages.FirstOrDefault(m => m.Id == incoming.MessageIndex);

                    // Only an explicit false for ShowFilesWhenRevoked strips the files; a null or
                    // true value leaves them.
                    if (incomingMessage?.Revoked == true && incoming.ShowFilesWhenRevoked == false)
                    {
                        filesNeedAdding = false;

                        //Remove attachment til 'revoked message placeholders' 
                        using (AddinCallWrapper.SkipAllEvents())
                        {
                            // With no name counts, every attachment is removed and both properties
                            // are cleared, without a save; needsSaving triggers the save below.
                            var attachmentsRemoved = RemoveAttachmentsFromSyncedMail(mailItem, incoming);
                            if (attachmentsRemoved)
                            {
                                needsSaving = true;
                            }
                        }
                    }
                }

                // Add the attachments
                if (filesNeedAdding)
                {
                    // Sets needsSaving and filesSuccesfullyAddedToMail through ref parameters.
                    AddFilesToMail(incoming, forceRefresh, filesToAttach, mailItem, ref needsSaving, ref filesSuccesfullyAddedToMail);
                }


                if (needsSaving)
                {
                    try
                    {
                        // A failed save is the only critical error in this method, and it is what
                        // triggers the retry below.
                        MailStateUtils.Save(mailItem);
                    }
                    catch (Exception ex)
                    {
                        filesSuccesfullyAddedToMail = false;
                        hasCriticalErrors = true;
                        _melvimexLogReporter.LogException(ex, account: incoming?.Account);
                    }
                }

                // Success is recorded under the incoming message's entry id, so later syncs of
                // that mail stop at the early check.
                if (filesSuccesfullyAddedToMail )
                {
                    if(!string.IsNullOrWhiteSpace(incoming.Identifier.EntryId))
                        _mailentryIdsWithSuccessfullAddedAttachments.Add(incoming.Identifier.EntryId);
                }
                else if (hasCriticalErrors && retryCounter < SYNC_MAX_RETRIES)
                {

                    if (!string.IsNullOrWhiteSpace(incoming.Identifier.EntryId))
                    {
                        // retryCounter + 1 is passed to the scheduled call. The delay is computed
                        // on the next line from the current value: 2 s, then 4 s, and so on.
                        Melvimex.OfficePlugin.Utils.GeneralAddinUtils.DelayedStart(
                        () => SyncMelvimexFilesWithMailAttachments(incoming, incoming.Identifier.EntryId, filesToAttach, forceRefresh, retryCounter + 1)
                        , TimeSpan.FromSeconds(2 * (retryCounter + 1)));
                    }
                    else
                    {
                        // Without an entry id, the retry reuses the same mailItem reference and
                        // incoming message, with the counter raised by one.
                        Melvimex.OfficePlugin.Utils.GeneralAddinUtils.DelayedStart(
                                    () => SyncMelvimexFilesWithMailAttachments(mailItem, incoming, filesToAttach, false, forceRefresh, retryCounter + 1)
                                    , TimeSpan.FromSeconds(2 * (retryCounter + 1)));
                    }

                }

                _melvimexLogReporter.LogMessage("SyncMelvimexFilesWithMailAttachments: Sync DONE", ELogLevel.Info);
            }
        }

        /// <summary>
        /// When filesAlreadyAdded has ids and/or are less, or forceRefresh
        ///    then
        ///         we'll remove all existing attachments and we'll add all attachments anew;
        ///     else
        ///         only the new attachments, as filesAlreadyAdded shows which files are already added
        ///     end
        ///
        ///     needsSaving is set to true when the attachments has been added / removed
        /// </summary>
        private void AddFilesToMail(IMelvimexIncomingMessage incoming, bool forceRefresh, IEnumerable<IMelvimexIncomingFile> filesToTryToAttach, MailItem mail, ref bool needsSaving, ref bool filesSuccesfullyAddedToMail)
        {
            // Starts with the files whose server ids are not yet recorded on the mail, or with
            // every file under forceRefresh.
            List<IMelvimexIncomingFile> filesToAdd = new List<IMelvimexIncomingFile>();
            // These recorded ids are compared with the attachment count below to detect a mail
            // edited by other means.
            List<string> filesAlreadyAdded = GetAttachmentsAddedDecryptedToMail(mail, incoming.MelvimexMessageId);

            if (forceRefresh)
            {
                // Add all files again
                filesToAdd = filesToTryToAttach.ToList();
            }
            else
            {
                // Add only the new files, and leave already added alone
                foreach (IMelvimexIncomingFile fileToAttach in filesToTryToAttach)
                {
                    // Files are matched by IdOnServer, so two files with equal names but different
                    // ids are both added.
                    if (!filesAlreadyAdded.Contains(fileToAttach.IdOnServer))
                    {
                        filesToAdd.Add(fileToAttach);
                    }
                }
            }

            Attachments mAttachments = null;
            try
            {
                mAttachments = mail.Attachments;

                #region determin correct amount of attachments
                // Success without changes: nothing new, and the attachment count equals the
                // recorded count. For example, 3 recorded ids and 3 attachments.
                if (filesToAdd.Count == 0 && mAttachments.Count == filesAlreadyAdded.Count)
                {
                    _melvimexLogReporter.LogMessage($"All {filesAlreadyAdded.Count} files already part of mail", ELogLevel.Info);

                    filesSuccesfullyAddedToMail = true;
                    return;
                }

                List<string> addedFilesOnServer = new List<string>();

                // Reset all 'already added attachments' - force refresh will have removed all attachments. Don't add 
                if (forceRefresh || mAttachments.Count != filesAlreadyAdded.Count)
                {
                    //the amount of attachments in file and propery-store not is not the same
                    //remove all attachments -> add all attachments
                    RemoveAttachments(mAttachments);

                    // After a full removal, every file is added again. For example, 2 recorded ids
                    // but 3 attachments remove all 3 and re-add the full set.
                    filesToAdd = filesToTryToAttach.ToList();
                    filesAlreadyAdded.Clear();
                    needsSaving = true;

                    //reset counter
                    incoming.Decryption.AttachedFiles = 0;
                }

                // Drives the progress count shown to the user, together with the attached-files
                // counter.
                incoming.Decryption.TotalFilesToAdd = filesToAdd.Count;

                // Show message box when files need to be added
                if (filesToAdd.Count > 0 && !SystemConfigurationFacade.CurrentValue.SkipFileAddingToast)
                {
                    // The toast runs through the task scheduler and is told how many files were
                    // already attached.
                    _melvimexTaskScheduler.StartTask(() => MelvimexCore.Get<IUIController>().ShowBusyDecryptingToast(true, incomingMessage: incoming, filesAlreadyAdded.Count));
                }

                _melvimexLogReporter.LogMessage($"{DateTime.Now:mm:ss:FFF}: Started adding {filesToAdd.Count} attachments to email with Subject: '{_generalUtilsFacade.CalculateSHA256Hash(mail.Subject)}'", ELogLevel.Info);
                using (AddinCallWrapper.SkipAllEvents())
                {

                    foreach (IMelvimexIncomingFile fileToAdd in filesToAdd)
                    {
                        // Cancelling stops the loop. The files added so far are still recorded,
                        // but success requires every file, so it stays false.
                        if (incoming.Decryption.CancelledDecryption)
                            break;


                        // Link-flagged files are attached as a generated HTML file. A null or
                        // empty path, for example from a failed HTML build, is skipped without
                        // counting as an error.
                        var filePathToAdd = fileToAdd.AddFileAsHtmlLinkToDecryptedMessage ? GetHTMLFileForAttachmentInfo(fileToAdd) : fileToAdd.LocalCopy;
                        _melvimexLogReporter.LogMessage("File to be attached: '" + filePathToAdd + "'. ", ELogLevel.Info);

                        if (!string.IsNullOrWhiteSpace(filePathToAdd))
                        {
                            try
                            {

                                // The counter is raised before the add, so a failed add still
                                // moves the progress count.
                                incoming.Decryption.IncrementAttachedFilesCount();
                                mAttachments.Add(filePathToAdd /*source*/, Type.Missing /*type*/, Type.Missing /*displayName*/, Type.Missing /*computer*/);
                                // Only files that attached are recorded, so the property never
                                // lists an id without an attachment.
                                addedFilesOnServer.Add(fileToAdd.IdOnServer);
                                needsSaving = true;
                            }
                            catch (Exception ex)
                            {
                                filesSuccesfullyAddedToMail = false;
                                _melvimexLogReporter.LogException(ex, account: incoming.Account);
                            }
                        }
                    }

                    _melvimexLogReporter.LogMessage($"{DateTime.Now:mm:ss:FFF}: Done adding {filesToAdd.Count} attachments to '{mail.Subject}'", ELogLevel.Info, account: incoming.Account);

                    if (addedFilesOnServer.Count > 0)
                    {
                        // includeExistingAttachments is false, so the property holds the files
                        // added in this pass plus those already recorded. After the full reset
                        // above, filesAlreadyAdded is empty and this is the complete set.
                        SetMelvimexAttachmentAddedPropertyValue(mail, addedFilesOnServer.Concat(filesAlreadyAdded).ToList(), incoming?.MelvimexMessageId, false, false);

                        // The property write sets needsSaving so the caller persists it with the
                        // attachments.
                        needsSaving = true;
                        // Success requires every file to be attached. For example, with 4 files to
                        // add and 3 added, it is false and the mail is not marked as synced.
                        filesSuccesfullyAddedToMail = addedFilesOnServer.Count == filesToAdd.Count;
                    }
                }
                #endregion
            }
            finally
            {
                ReleaserUtils.TryRelease(mAttachments);
            }
        }

        /// <summary>
        /// Produces (path, server id) pairs for the files to attach to a mail. Each Outlook
        /// attachment is saved to its own temp folder, and each model file attached by other means
        /// is matched to a saved copy by name and byte length. Files attached via the add-in are
        /// taken from their own paths. The list is ordered as Outlook attachments and then add-in
        /// files, each smallest first, followed by folders. Each entry passes through
        /// GetFileToAddToMail, which shares one size budget. Errors on single attachments are
        /// logged and skipped; other errors end the list early.
        /// </summary>
        public IEnumerable<ValueTuple<string, string>> GetMelvimexFilesToAddToEmail(MailItem mail, IMelvimexMessageOutlookEmail message)
        {
            var melvimexFilesToAttach = new List<ValueTuple<string, string>>();
            Attachments mAttachments = null;
            try
            {
                var outlookFilesAttached = new List<FileInfo>();
                double totalSizeAddedInMb = 0;

                mAttachments = mail.Attachments;
                for (int i = mAttachments.Count; i > 0; i--)
                {
                    Attachment mAttachment = null;
                    try
                    {
                        mAttachment = mAttachments[i];


                        // A separate GUID folder per attachment keeps attachments with equal names
                        // from overwriting each other.
                        var tempfolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                        GeneralUtils.CreateFolderAndCheckPermissions(tempfolder);

                        var tempFileFullPath = Path.Combine(tempfolder, mAttachment.FileName);
                        // Only copies that were saved successfully become candidates for matching.
                        if (AttachmentUtils.SaveAttachment(mAttachment.IsAttachmentEmbedded(true), mAttachment, tempFileFullPath))
                        {
                            outlookFilesAttached.Add(new FileInfo(tempFileFullPath));
                        }
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex, account: message.Account);
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(mAttachment);
                    }
                }

                List<Tuple<FileInfo, string>> originalOutlookFilesToAttach = new List<Tuple<FileInfo, string>>();
                List<Tuple<FileInfo, string>> melvimexFilesToAdd = new List<Tuple<FileInfo, string>>();
                List<Tuple<FileInfo, string>> folderFilesToAdd = new List<Tuple<FileInfo, string>>();
                List<Tuple<FileInfo, string>> filesToAttach = new List<Tuple<FileInfo, string>>();

                foreach (IMelvimexFile file in message.MessageFiles.Files)
                {
                    if (file.IsAttachedViaMelvimex)
                    {
                        if (GeneralUtils.PathIsDirectory(file.Path))
                        {
                            folderFilesToAdd.Add(new Tuple<FileInfo, string>(new FileInfo(file.Path), file.OnServerID));
                        }
                        else
                        {
                            melvimexFilesToAdd.Add(new Tuple<FileInfo, string>(new FileInfo(file.Path), file.OnServerID));
                        }
                    }
                    else
                    {
                        // The first saved copy with the same name and length wins, so two equal
                        // model files map to the same temp file.
                        var fileMatch = outlookFilesAttached.Find(a => a.Name == file.Identifier.Name && a.Length == file.Size);
                        if (fileMatch != null)
                        {
                            originalOutlookFilesToAttach.Add(new Tuple<FileInfo, string>(fileMatch, file.OnServerID));
                        }
                    }
                }

                // First add the original Outlook attachments, then the files attached via Melvimex - and then the folder files.
                // In case the amount of MB exceeds maximum attachment size, the original attachments take priority
                filesToAttach.AddRange(originalOutlookFilesToAttach.OrderBy(x => x.Item1.Length));
                filesToAttach.AddRange(melvimexFilesToAdd.OrderBy(x => x.Item1.Length));
                // Folders are appended unordered after all files, so they draw on whatever budget
                // is left.
                filesToAttach.AddRange(folderFilesToAdd);

                foreach (Tuple<FileInfo, string> fileAndId in filesToAttach)
                {
                    
                    // The budget grows by the size of each file returned, so later, larger files
                    // are more likely to become HTML info files.
                    string filePathAndNameToAttach = GetFileToAddToMail(ref totalSizeAddedInMb, fileAndId.Item1, message.Conversation.OnServerID);

                    // Empty results and paths that do not exist are dropped, so only real files
                    // reach the caller.
                    if (!string.IsNullOrWhiteSpace(filePathAndNameToAttach) && File.Exists(filePathAndNameToAttach))
                    {
                        melvimexFilesToAttach.Add((filePathAndNameToAttach, fileAndId.Item2));
                    }
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: message.Account);
            }
            finally
            {
                ReleaserUtils.TryRelease(mAttachments);
            }

            return melvimexFilesToAttach;
        }


        /// <summary>
        /// Chooses what to attach for one file or folder and updates the running budget in MB. A
        /// folder is zipped only if half its size still fits; otherwise, or when zipping fails, it
        /// is marked too big. A file that does not fit is replaced by an HTML info file. The budget
        /// then grows by the size of whatever is returned. On an exception, the path set so far is
        /// returned, which may be empty.
        /// </summary>
        private string GetFileToAddToMail(ref double totalSizeAddedInMb, FileInfo fileInfoToAdd, string conversationId)
        {
            string filePathToAdd = string.Empty;
            try
            {
                bool isDirectory = GeneralUtils.PathIsDirectory(fileInfoToAdd.FullName);

                bool isAttachmentTooBigToAdd = false;
                if (isDirectory)
                {
                    // Sums the folder's size before zipping, so the budget check runs before the
                    // expensive zip.
                    long directorySize = GeneralUtils.GetDirectorySize(new DirectoryInfo(fileInfoToAdd.FullName));

                    // when compressing and zipping, filesize will roughly be halved. Do a rough, but fast assumption what the size of the zipped file will be
                    long estimatedSizeZippedFile = directorySize / 2;

                    //When zipping a folder, assume the size of the zipped file will be half. We need to calculate this (quite expensive) lest we skip zipping big files
                    if (CanAttachmentStillBeAdded(totalSizeAddedInMb, estimatedSizeZippedFile))
                    {
                        try
                        {
                            string filePathToAddToMai = GeneralUtils.GetZipFileFromFolder(fileInfoToAdd.FullName);
                            // From here on, the zip file stands in for the folder, so the size
                            // check and the budget below use the zip's real size.
                            fileInfoToAdd = new FileInfo(filePathToAddToMai);
                        }
                        catch (Exception ex)
                        {
                            _melvimexLogReporter.LogError("Could not create and add zip file to sent item.", ex);
                            isAttachmentTooBigToAdd = true;
                        }
                    }
                    else
                    {
                        isAttachmentTooBigToAdd = true;
                    }
                }

                // Add the zip file of a folder, or add the fileInfoOriginal itself as regular file
                if (!isAttachmentTooBigToAdd && CanAttachmentStillBeAdded(totalSizeAddedInMb, fileInfoToAdd.Length))
                {
                    filePathToAdd = fileInfoToAdd.FullName;
                }
                else
                {
                    // The HTML info file keeps the original name and size and is built with
                    // isOriginalFileTooBigToAdd true, so the placeholder shows the too-large note.
                    filePathToAdd = GetHTMLFileForAttachmentInfo(Path.GetFileName(fileInfoToAdd.FullName), fileInfoToAdd.Length, true, conversationId);
                    // Replacing the FileInfo makes the budget below count the HTML file's own
                    // small size, not the original's.
                    fileInfoToAdd = new FileInfo(filePathToAdd);
                    _melvimexLogReporter.LogMessage("Could not add file '" + filePathToAdd + "' as an Outlook attachment; maximum attachment size will be exceeded. Created '" + fileInfoToAdd.FullName + "' as an 'html info file' to be attached instead. ", ELogLevel.Info);
                }

                if (fileInfoToAdd.Length > 0)
                {
                    // Bytes are converted to MB the same way as in CanAttachmentStillBeAdded.
                    totalSizeAddedInMb = totalSizeAddedInMb + fileInfoToAdd.Length / Math.Pow(1024, 2);
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }

            return filePathToAdd;
        }

        /// <summary>
        /// Tests whether adding the file keeps the total strictly under 90% of the configured
        /// maximum. The total is a by-value copy, so the caller's budget is unchanged. For example,
        /// with a maximum of 20 and 10 MB used, a 5 MB file gives 15 &lt; 18, so true, while a 9 MB
        /// file gives 19, so false.
        /// </summary>
        private bool CanAttachmentStillBeAdded(double totalSizeAddedInMb, double newFileSizeInBytes)
        {
            totalSizeAddedInMb = totalSizeAddedInMb + (newFileSizeInBytes / Math.Pow(1024, 2));

            return (totalSizeAddedInMb < SystemConfigurationFacade.CurrentValue.MaxSizeForAttachmentsToAttachToMail * 0.90);
        }

        /// <summary>
        /// Returns the distinct attachment file names of the mail; a HashSet collapses repeats. An
        /// attachment that throws is logged and skipped.
        /// </summary>
        public List<string> GetAttachmentNames(MailItem mailItem)
        {
            var filesAlreadyAttached = new HashSet<string>();
            Attachments mAttachments = null;

            try
            {
                mAttachments = mailItem.Attachments;
                for (int i = mAttachments.Count; i > 0; i--)
                {
                    Attachment mAttachment = null;
                    try
                    {
                        mAttachment = mAttachments[i];

                        filesAlreadyAttached.Add(mAttachment.FileName);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        _melvimexLogReporter.LogException(ex);
                        continue;
                    }
                    finally
                    {
                        ReleaserUtils.TryRelease(mAttachment);
                    }
                }
            }
            finally
            {
                ReleaserUtils.TryRelease(mAttachments);
            }

            return filesAlreadyAttached.ToList();
        }

        /// <summary>
        /// Maps each model file's name to its size in MB, truncated by the cast, so 2.9 becomes 2.
        /// Two files with the same name make ToDictionary throw; the exception is logged and the
        /// empty dictionary is returned.
        /// </summary>
        public Dictionary<string, long> GetAttachmentNamesFromMelvimexMessage(IMelvimexMessageOutlookEmail melvimexMessageOutlookEmail)
        {
            var filesAlreadyAttached = new Dictionary<string, long>();
            try
            {
                filesAlreadyAttached = melvimexMessageOutlookEmail.MessageFiles.Files.Select(file => new KeyValuePair<string, long>(file.Identifier.Name, (long)file.SizeInMb)).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }

            return filesAlreadyAttached;
        }
    }
}
