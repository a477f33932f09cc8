/*
 * Runs the checks and server calls that send an Outlook email through the Melvimex service. A
 * caller runs the Check* methods as steps. Each step returns true to go on, false to stop, or null
 * when a check asks for the work to be repeated. The steps share ChangedDuringSend, which they set
 * when the message changes under them. ChangesInEmailSending and
 * CheckIfAllowedToSendWithoutMelvimex wait on it, and ResetSendingWorkflowProperties clears it.
 * SendToMelvimex finalizes the draft on the server. SendWithMailSubmission followed by
 * GetMetadataForMailSubmissionAsync gets metadata for ordinary mail submission instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Extensions.Analytics;
using Melvimex.Internal.Analytics.Creator;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Model;
using Melvimex.Messages;
using ConversationDraftFinalize = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize;
using ConversationDraftMetadata = Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata;
using DraftsFinalize = Melvimex.Communication.Api.Resources.Drafts.Finalize;
using DraftsMetadata = Melvimex.Communication.Api.Resources.Drafts.Metadata;
using DraftsSent = Melvimex.Communication.Api.Resources.Drafts.Sent;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageSender : MelvimexBase, IMelvimexMessageSender
    {
        /// <summary>
        /// Poll interval in milliseconds for CheckFileUploadsAsync. The same value is printed in
        /// its progress log.
        /// </summary>
        private const int RESTART_UPLOAD_WAIT = 20;
        /// <summary>
        /// Upper bound for ShouldRetryValidation. With 3, the first three conflicts of this
        /// instance return null and the fourth returns false.
        /// </summary>
        private readonly int _maxConflictRetries = 3;
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Counts conflicts over the whole life of the instance. ResetSendingWorkflowProperties
        /// does not clear it, so the bound applies across repeated send attempts.
        /// </summary>
        private int _conflictRetryCounter;

        public MelvimexMessageSender(IMelvimexMessageOutlookEmail message)
        {
            _message = message;
        }

        public bool ChangedDuringSend { get; set; }
        public bool CanceledByUser { get; set; }

        public bool SendWithoutChecksClicked { get; set; }

        /// <summary>
        /// Polls every RESTART_UPLOAD_WAIT ms until no file is waiting for upload. Files marked
        /// UploadFailedCannotRetry do not count as waiting, so they cannot hold the loop forever.
        /// Returns false at once when the network is down. If the file count at the end differs
        /// from the count at entry, ChangedDuringSend is set but true is still returned.
        /// </summary>
        public async Task<bool?> CheckFileUploadsAsync(CancellationToken cancelToken)
        {
            var initialFileCount = _message.MessageFiles.Files.Count;
            var awaitedCounter = 0;

            // The same predicate drives both the loop condition and the file names in the progress
            // log.
            Func<IMelvimexFile, bool> validNotUploadedFilePredicate = f => !f.IsUploaded && f.Status != EFileStatus.UploadFailedCannotRetry;
            while (_message.MessageFiles.Files.Any(validNotUploadedFilePredicate) && !cancelToken.IsCancellationRequested)
            {
                if (!MelvimexCore.Get<NetworkState>().IsConnected)
                {
                    return false;
                }

                awaitedCounter++;
                // Logs on every tenth round, about every 200 ms at 20 ms per round. The file count
                // in that log uses !IsUploaded only, so it also includes files that failed for
                // good.
                if (awaitedCounter % 10 == 0)
                {
                    var filenames = string.Join(", ", _message.MessageFiles.Files.Where(validNotUploadedFilePredicate).Select(f => f.Identifier.Name));
                    MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage($"Waited {awaitedCounter} rounds. Continue waiting for the upload of {_message.MessageFiles.Files.Count(f => !f.IsUploaded)} files to finish. Checking back in {RESTART_UPLOAD_WAIT} milliseconds. Filenames: [{filenames}]", ELogLevel.Info);
                }

                // Cancellation during this delay throws instead of ending the loop normally. The
                // IsCancellationRequested test in the loop condition only catches a cancel made
                // between rounds.
                await Task.Delay(TimeSpan.FromMilliseconds(RESTART_UPLOAD_WAIT), cancelToken);
            }

            if (initialFileCount != _message.MessageFiles.Files.Count)
            {
                ChangedDuringSend = true;
            }

            return true;
        }

        /// <summary>
        /// Completes without a real wait, because awaiting a finished task adds no suspension.
        /// </summary>
        public async Task<bool?> CheckSecuritySettings(CancellationToken cancelToken)
        {
            await Task.FromResult(0);
            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            // Only Melvimex sends need valid security rights. When they are invalid, the user is
            // shown the rights UI and the settings are checked again. The result of that second
            // check becomes the step result, so the send goes on only if the user completed the
            // rights.
            if (_message.SendWithMelvimex && !_message.ValidSecuritySettings())
            {
                // Set before the dialog, because the user may edit the message in it.
                ChangedDuringSend = true;

                _melvimexUIController.ShowCompleteSecurityRights(_message);

                return _message.ValidSecuritySettings();
            }

            return true;
        }

        /// <summary>
        /// When send confirmation is configured, clears SendConfirmationValid and then polls every
        /// 50 ms until something sets it again. No other exit exists apart from cancellation, which
        /// throws from Task.Delay.
        /// </summary>
        public async Task<bool?> CheckSendConfirmation(CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            if (_message.SendWithMelvimex && SystemConfigurationFacade.CurrentValue.ShowSendConfirmation)
            {
                _message.SendConfirmationValid = false;
                while (!_message.SendConfirmationValid)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(50), cancelToken);
                }

                return true;
            }

            return true;
        }

        public async Task<bool?> CheckUserFileWarnings(CancellationToken cancelToken)
        {
            await Task.FromResult(0);

            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            // Splits unsecured files into those attached normally and those attached through
            // Melvimex, so the warning dialog can list both groups separately.
            var filenamesNotSecured = _message.MessageFiles.Files.Where(f => !f.Secured && !f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name);
            var filenamesNotSecuredMelvimex = _message.MessageFiles.Files.Where(f => !f.Secured && f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name);

            if (filenamesNotSecured.Any() || filenamesNotSecuredMelvimex.Any())
            {
                // Any dialog result other than OK stops the send. When every file is secured, no
                // dialog is shown.
                if (_melvimexUIController.ShowFilesNotAllSecuredWarning(filenamesNotSecured, filenamesNotSecuredMelvimex) != DialogResult.OK)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Any exception from revalidating the envelope, including cancellation, becomes null after
        /// a 20 ms pause. This lets the caller retry the step instead of failing the send.
        /// </summary>
        public async Task<bool?> CheckValidation(CancellationToken cancelToken)
        {
            try
            {
                await _message.Validation.RevalidateEnvelopeAsync(cancelToken);
            }
            catch
            {
                await Task.Delay(TimeSpan.FromMilliseconds(20), cancelToken);
                return null;
            }

            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Snapshots the number of unhandled actions and the number of files. The finally block
        /// compares them again, so ChangedDuringSend reflects changes on every exit path, including
        /// an exception thrown by a canceled delay.
        /// </summary>
        public async Task<bool?> CheckViolations(CancellationToken cancelToken)
        {
            var actionsCount = _message.Validations.ActionList.Count(a => a.Handled == false);
            var fileCount = _message.MessageFiles.Files.Count;

            try
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return false;
                }

                // Waits in 20 ms steps for the validations to become valid. Returns false when the
                // network drops.
                while (!_message.Validations.IsValid && !cancelToken.IsCancellationRequested)
                {
                    if (!MelvimexCore.Get<NetworkState>().IsConnected)
                    {
                        return false;
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(20), cancelToken);

                    // Returns null when the envelope is no longer validated, or when the number of
                    // unhandled actions moved away from a nonzero start. For example, a start of 2
                    // and a current 1 gives null. A start of 0 never triggers the second test
                    // here, but the finally block still marks the change.
                    if (!_message.Validation.IsValidated || actionsCount > 0 && actionsCount != _message.Validations.ActionList.Count(a => a.Handled == false))
                    {
                        ChangedDuringSend = true;
                        return null;
                    }
                }
            }
            finally
            {
                if (actionsCount != _message.Validations.ActionList.Count(a => a.Handled == false))
                {
                    ChangedDuringSend = true;
                }

                if (fileCount != _message.MessageFiles.Files.Count)
                {
                    ChangedDuringSend = true;
                }
            }

            // False here means either a cancel ended the wait or the validations were already
            // invalid when the token was canceled.
            return _message.Validations.IsValid;
        }

        /// <summary>
        /// Reports a draft to the Drafts.Sent endpoint when the mail went out without Melvimex.
        /// Highly confidential messages are skipped. The request goes through RunAndForget and is
        /// not awaited.
        /// </summary>
        public void LogSentWithoutMelvimex()
        {
            if (!_message.IsHighlyConfidentialMessage)
            {
                var data = new DraftsSent.PostRequestParameter { Draft = _message.Conversation.CreateDraft(true) };
                RunAndForget(() => MelvimexCore.Get<IApiService>().Request<DraftsSent.PostResponse>(apiClient => apiClient.Drafts.Sent.Post(data), _message.Account));
            }
        }

        /// <summary>
        /// True when any quick check fails. The checks run in order and stop at the first failure.
        /// </summary>
        public bool CheckIfNormailMailHasIssues()
        {
            return !QuickCheckFileUploads() || !QuickCheckUserFileWarnings() || !QuickCheckViolations();
        }

        /// <summary>
        /// Refuses messages that are already sent, or replies without a server id, and shows the
        /// failure dialog for them. Then it waits out pending changes and routes to the reply or
        /// new-conversation finalize call. Any exception is logged and reported as false.
        /// </summary>
        public async Task<bool?> SendToMelvimex(CancellationToken cancelToken, bool waitForChanges = true)
        {
            if (!IsMessageReadyForSending())
            {
                _melvimexUIController.ShowSendFailedDialog(_message);
                _melvimexLogReporter.LogMessage("Message was not ready for sending", ELogLevel.Info);
                return false;
            }

            try
            {
                // True means the wait was canceled or Melvimex sending was switched off while
                // waiting, so nothing is sent.
                if (await ChangesInEmailSending(cancelToken, waitForChanges))
                {
                    return false;
                };

                if (!_message.SendWithMelvimex)
                {
                    return false;
                }
                var cancelTokenCurrentVersion = default(CancellationToken);
                bool? result;
                if (_message.Conversation.IsReply)
                {
                    result = await SendAsReply(cancelTokenCurrentVersion);
                }
                else
                {
                    result = await SendAsNew(cancelTokenCurrentVersion);
                }

                // A null result from SendAsReply or SendAsNew (a conflict that asks for
                // revalidation) is passed on to the caller as null.
                return result;
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, account: _message?.Account);
                return false;
            }
        }

        /// <summary>
        /// Holds the caller while the message has changed and Melvimex sending is off. It ends with
        /// true once either condition clears. The 100 ms delay takes no token, so a cancel is
        /// noticed only on the next round.
        /// </summary>
        public async Task<bool?> CheckIfAllowedToSendWithoutMelvimex(CancellationToken cancelToken)
        {
            while (ChangedDuringSend && !_message.SendWithMelvimex)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return false;
                }

                await Task.Delay(100);
            }
            return true;
        }

        /// <summary>
        /// Runs the same readiness and change checks as SendToMelvimex but sends nothing. True means
        /// the metadata for ordinary mail submission can be requested next.
        /// </summary>
        public async Task<bool?> SendWithMailSubmission(CancellationToken cancelToken, bool waitForChanges = true)
        {
            if (!IsMessageReadyForSending())
            {
                _melvimexUIController.ShowSendFailedDialog(_message);
                return false;
            }

            try
            {
                if (await ChangesInEmailSending(cancelToken, waitForChanges: waitForChanges))
                {
                    return false;
                };

                if (!_message.SendWithMelvimex)
                {
                    return false;
                }

                // Makes sure a quoted-ids list exists, so the MessageIndex computed after metadata
                // retrieval can count it.
                if (_message.Conversation.QuotedMessageIds == null)
                {
                    _message.Conversation.QuotedMessageIds = new List<long>();
                }

                return true;
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, account: _message?.Account);
                return false;
            }
        }

        /// <summary>
        /// Picks the reply or new-conversation metadata request. Both return null on failure
        /// instead of throwing.
        /// </summary>
        public async Task<IMelvimexMetadata> GetMetadataForMailSubmissionAsync(CancellationToken cancelToken)
        {
            if (_message.Conversation.IsReply)
            {
                return await GetMetadataForMailSubmissionReplyAsync(cancelToken);
            }

            return await GetMetadataForMailSubmissionNewAsync(cancelToken);
        }

        /// <summary>
        /// Clears the per-attempt flags before a new send workflow. The conflict retry counter is
        /// left as it is.
        /// </summary>
        public void ResetSendingWorkflowProperties()
        {
            ChangedDuringSend = false;
            CanceledByUser = false;
        }

        /// <summary>
        /// Without full access to the incoming conversation, no request is made and null is
        /// returned.
        /// </summary>
        private async Task<IMelvimexMetadata> GetMetadataForMailSubmissionReplyAsync(CancellationToken cancelToken)
        {
            if (!_message.Conversation.IncomingFullAccess)
            {
                return null;
            }

            var resultMetadata = await MelvimexCore.Get<IApiService>().Request<ConversationDraftMetadata.PostResponse>(apiClient => apiClient.Conversations.ConversationByUuid.Draft.Metadata.Post(_message.Conversation.OnServerID!, _message.Conversation.CreateMetadataPostRequestParameter(), cancelToken), _message.Account);

            if (resultMetadata.HasOKContent())
            {
                // A reply becomes the next message after all existing ones. For example, a
                // conversation of 4 messages gives index 5.
                _message.MessageIndex = _message.Conversation.TotalNumberOfMessagesInConversation + 1;
                _message.Conversation.IncomingMessage!.Conversation!.CertainChange();
                return new MelvimexMetadata(resultMetadata.ContentOK!.Metadata!.Name!, resultMetadata.ContentOK.Metadata.Content!, _message.Conversation.OnServerID);
            }

            return null;
        }

        /// <summary>
        /// Sends the draft together with one entry per file already on the server. SmtpOverridden
        /// is true for files not attached via Melvimex.
        /// </summary>
        private async Task<IMelvimexMetadata> GetMetadataForMailSubmissionNewAsync(CancellationToken cancelToken)
        {
            var draft = _message?.Conversation?.CreateDraft();

            var resultMetadata = await MelvimexCore.Get<IApiService>().Request<DraftsMetadata.PostResponse>(apiClient => apiClient.Drafts.Metadata.Post(new DraftsMetadata.PostRequestParameter { Draft = draft, FilesInfo = _message.MessageFiles.FilesOnServer.Select(f => new CommonFileInfo { FileId = f.OnServerID, SmtpOverridden = !f.IsAttachedViaMelvimex }).ToList() }, cancelToken), _message.Account);

            if (resultMetadata.HasOKContent())
            {
                // A new message is indexed after its quoted messages. Two quoted ids give index 3,
                // and none gives 1.
                _message.MessageIndex = (_message.Conversation.QuotedMessageIds?.Count() ?? 0) + 1;
                return new MelvimexMetadata(resultMetadata.ContentOK.Metadata.Name, resultMetadata.ContentOK.Metadata.Content, resultMetadata.ContentOK!.ConversationId);
            }

            // Only a conflict shows the invalid-envelope dialog and logs the response body. Other
            // failures return null silently.
            if (resultMetadata.StatusCode == HttpStatusCode.Conflict)
            {
                _melvimexUIController.ShowInvalidEnvelopeDialog();

                var content = string.Empty;
                try
                {
                    // The response body is read synchronously. A read failure is logged, and the
                    // empty string is kept for the message.
                    content = resultMetadata.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    _melvimexLogReporter.LogException(e, account: _message?.Account);
                }

                _melvimexLogReporter.LogMessage("Sending failed with the conflict: " + content, ELogLevel.Info);
            }

            return null;
        }

        /// <summary>
        /// Returns true when the send must be abandoned and false when it may go on. With
        /// waitForChanges false, it returns false at once. Otherwise it polls every 100 ms until
        /// ChangedDuringSend is cleared. It gives up early on cancel, or when Melvimex sending is
        /// turned off.
        /// </summary>
        private async Task<bool> ChangesInEmailSending(CancellationToken cancelToken, bool waitForChanges)
        {
            while (ChangedDuringSend && waitForChanges)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return true;
                }

                await Task.Delay(100);

                if (!_message.SendWithMelvimex)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the sent-with-Melvimex analytics event and its context, then queues them for the
        /// message's account. The conversation context prefers the incoming conversation's id and
        /// falls back to the passed id. New sends pass the server conversation id, and replies pass
        /// none.
        /// </summary>
        private void LogAnalyticsEventSendWithMelvimex(IMelvimexMessageOutlookEmail message, string conversationId = null)
        {
            var model = EventCreator.CreateSentWithMelvimexEvent(message, conversationId);
            var context = new ContextMelvimexMessageSent
            {
                AttachmentContext = ContextCreator.CreateAttachmentContext(message.MessageFiles.Files),
                BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(message.Validations.ActionList),
                BusinessRuleViolationContextPlatform = null,
                ConversationContext = Core.Analytics.Creator.ContextCreator.CreateConversationContext(message?.Conversation?.IncomingMessage?.Conversation?.ConversationId ?? conversationId),
                DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(message.Account),
                OrganizationContextPlatform = null,
                RecipientContextClient = ContextCreator.CreateRecipientContext(message.Recipients.Recipients, message.Account.EmailAddress.Canonical),
                ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(message),
                ZofpInstanceContextClient = Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
            };

            // When no analytics logger is registered, the null-conditional call skips the event.
            MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEventInQueue(model, model.GetSchema(), context, message?.Account?.AccountId);
        }

        private bool QuickCheckFileUploads()
        {
            // Passes only when every secured file has reached the OnServer status. Unsecured files
            // are not checked here.
            return !_message.MessageFiles.Files.Any(f => f.Secured && f.Status != EFileStatus.OnServer);
        }

        /// <summary>
        /// Same split as CheckUserFileWarnings, but with no dialog. Any unsecured file fails the
        /// check.
        /// </summary>
        private bool QuickCheckUserFileWarnings()
        {
            var filenamesNotSecured = _message.MessageFiles.Files.Where(f => !f.Secured && !f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name).ToList();
            var filenamesNotSecuredMelvimex = _message.MessageFiles.Files.Where(f => !f.Secured && f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name).ToList();

            return filenamesNotSecured.Count == 0 && filenamesNotSecuredMelvimex.Count == 0;
        }

        private bool QuickCheckViolations()
        {
            return _message.Validations.IsValid;
        }

        /// <summary>
        /// A new message needs no server id. A reply needs the id of the conversation it belongs
        /// to.
        /// </summary>
        private bool IsMessageReadyForSending()
        {
            return !_message.IsSent && (!_message.Conversation.IsReply || _message.Conversation.OnServerID != null);
        }

        /// <summary>
        /// Finalizes a new conversation. True means it was sent, false means a conflict after all
        /// retries or an unhandled status, and null means a retry.
        /// </summary>
        private async Task<bool?> SendAsNew(CancellationToken cancelToken)
        {
            _melvimexLogReporter.LogMessage("Sending new message.", ELogLevel.Info);
            // Notification suppressions are sent only when the message has a MelvimexMessageId.
            // Otherwise the field is null.
            var result = await MelvimexCore.Get<IApiService>().Request<DraftsFinalize.PostResponse>(
                apiClient => apiClient.Drafts.Finalize.Post(new DraftsFinalize.PostRequestParameter
                {
                    Draft = _message.Conversation.CreateDraft(),
                    NotificationSuppressions = _message.MelvimexMessageId == null ? null : MelvimexCore.Get<ISigningOrderProvider>().GetNotificationSuppressionsList(_message.MelvimexMessageId.MessageId)?.ToList()
                }, cancelToken), _message.Account);
            _melvimexLogReporter.LogMessage("SendAsNew result obtained.", ELogLevel.Info);

            if (result.HasOKContent())
            {
                // Stores the conversation id assigned by the server on the local conversation,
                // before the analytics event is logged with it.
                _message.Conversation.OnServerID = result.ContentOK.Conversation;
                _message.MessageIndex = (_message.Conversation.QuotedMessageIds?.Count() ?? 0) + 1;
                LogAnalyticsEventSendWithMelvimex(_message, result.ContentOK.Conversation);
                var content = result.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                _melvimexLogReporter.LogMessage($"Draft finalization result: {result.StatusCode}. Content received: {content}", ELogLevel.Info);
                return true;
            }

            if (result.StatusCode == HttpStatusCode.Conflict)
            {
                // The first three conflicts return null, so the caller revalidates and tries
                // again. Later conflicts show the invalid-envelope dialog and return false.
                if (ShouldRetryValidation())
                {
                    _melvimexLogReporter.LogMessage("Canceling sending to force revalidation after conflicting response.", ELogLevel.Debug);
                    return null;
                }

                _melvimexUIController.ShowInvalidEnvelopeDialog();

                var content = string.Empty;
                try
                {
                    content = result.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    _melvimexLogReporter.LogException(e, account: _message?.Account);
                }
                content = result.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                _melvimexLogReporter.LogMessage($"Draft finalization result: {result.StatusCode}. Content received: {content}", ELogLevel.Warning);

                return false;
            }
            else
            {
                var content = string.Empty;
                try
                {
                    content = result.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    _melvimexLogReporter.LogException(e, account: _message?.Account);
                }
                _melvimexLogReporter.LogMessage($"Draft finalization result: {result.StatusCode}. Content received: {content}", ELogLevel.Warning);
            }

            return false;
        }

        /// <summary>
        /// Works like SendAsNew, but posts to the existing conversation and takes the message index
        /// from the server's MessageId.
        /// </summary>
        private async Task<bool?> SendAsReply(CancellationToken cancelToken)
        {
            _melvimexLogReporter.LogMessage("Sending reply.", ELogLevel.Info);

            // Without full access to the incoming conversation, a reply cannot be finalized, and
            // false is returned before any request.
            if (!_message.Conversation.IncomingFullAccess)
            {
                return false;
            }

            var result = await MelvimexCore.Get<IApiService>().Request<ConversationDraftFinalize.PostResponse>(apiClient => apiClient.Conversations.ConversationByUuid.Draft.Finalize.Post(_message.Conversation.OnServerID!, _message.Conversation.CreatePostRequestParameter(), cancelToken), _message.Account);
            _melvimexLogReporter.LogMessage("SendAsReply result obtained.", ELogLevel.Info);

            if (result.HasOKContent())
            {
                _message.MessageIndex = result.ContentOK.MessageId;
                // Marks the incoming conversation as changed after a successful reply, as
                // GetMetadataForMailSubmissionReplyAsync also does.
                _message.Conversation.IncomingMessage!.Conversation!.CertainChange();
                LogAnalyticsEventSendWithMelvimex(_message);
                var content = result.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                _melvimexLogReporter.LogMessage($"Draft finalization result: {result.StatusCode}. Content received: {content}", ELogLevel.Info);
                return true;
            }

            if (result.StatusCode == HttpStatusCode.Conflict)
            {
                if (ShouldRetryValidation())
                {
                    _melvimexLogReporter.LogMessage("Canceling sending to force revalidation after conflicting response.", ELogLevel.Debug);
                    return null;
                }

                _melvimexUIController.ShowInvalidEnvelopeDialog();

                var content = string.Empty;
                try
                {
                    content = result.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    _melvimexLogReporter.LogException(e, account: _message?.Account);
                }

                _melvimexLogReporter.LogMessage($"Draft finalization result: {result.StatusCode}. Content received: {content}", ELogLevel.Info);

                return false;
            }
            else
            {
                // For statuses that are neither OK nor conflict, the body is only logged and the
                // method falls through to false.
                try
                {
                    var content = result.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    _melvimexLogReporter.LogMessage($"Draft finalization result: {result.StatusCode}. Content received: {content}", ELogLevel.Info);
                }
                catch (Exception e)
                {
                    _melvimexLogReporter.LogException(e, account: _message?.Account);
                }
            }

            return false;
        }

        /// <summary>
        /// Increments the counter before the test, so each call uses up one retry even when it
        /// returns false.
        /// </summary>
        private bool ShouldRetryValidation()
        {
            _conflictRetryCounter++;
            return _conflictRetryCounter <= _maxConflictRetries;
        }
    }
}
