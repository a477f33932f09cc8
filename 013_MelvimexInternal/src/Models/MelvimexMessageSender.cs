/*
 * Sends one email through the Melvimex service: a series of async check steps, then a draft
 * finalize call or a metadata request. Every step returns bool?, where true lets sending go on,
 * false stops it and null is a third, inconclusive result (SendAsNew and SendAsReply use it to
 * force revalidation). The shared ChangedDuringSend flag is set by the checks when files or
 * validation actions change mid-run; SendToMelvimex and SendWithMailSubmission wait while it is
 * set, and ResetSendingWorkflowProperties clears it. Each send picks the reply or the
 * new-conversation endpoint from Conversation.IsReply. On success it records server ids and the
 * message index on the message and queues an analytics event. A separate set of synchronous quick
 * checks backs CheckIfNormailMailHasIssues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Analytics.Models;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata;
using Melvimex.Communication.Api.Resources.Drafts.Finalize;
using Melvimex.Communication.Api.Resources.Drafts.Metadata;
using Melvimex.Communication.Api.Resources.Drafts.Sent;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Internal.Analytics.Creator;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Model;
using Melvimex.Messages;
using Melvimex.Extensions.Analytics;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.Models;

/// <summary>
/// _melvimexUIController, _melvimexLogReporter and RunAndForget are not declared here, so they come
/// from MelvimexBase. One instance serves one message and keeps its conflict retry count for its
/// whole lifetime.
/// </summary>
public class MelvimexMessageSender(IMelvimexMessageOutlookEmail message) : MelvimexBase, IMelvimexMessageSender
{
    #region consts
    /// <summary>
    /// Used only in the upload wait log as the check-back interval in milliseconds. It matches the
    /// 20 ms literal that the loop actually waits.
    /// </summary>
    private const int RESTART_UPLOAD_WAIT = 20;
    #endregion consts

    #region privates

    /// <summary>
    /// The primary constructor captures the message once. Every step reads it and several write
    /// back to it (MessageIndex, OnServerID, QuotedMessageIds, SendConfirmationValid).
    /// </summary>
    private readonly IMelvimexMessageOutlookEmail _message = message;

    /// <summary>
    /// Limit shared by SendAsNew and SendAsReply: up to three conflict responses become a null
    /// retry result before the invalid envelope dialog is shown.
    /// </summary>
    private readonly int _maxConflictRetries = 3;
    /// <summary>
    /// Only ShouldRetryValidation increments it and nothing shown resets it.
    /// ResetSendingWorkflowProperties leaves it alone, so the three retries are counted per sender
    /// instance, not per send attempt.
    /// </summary>
    private int _conflictRetryCounter = 0;
    #endregion privates

    #region properties

    /// <summary>
    /// Used for resolving concurrency between the async Melvimex sending and
    /// the user changing the mail message while the process is handling.
    ///     -   It can happen that a new file has been added and is only partially uploaded while
    ///         the SendToMelvimex is sending a copy of the email. This could result in the accident
    ///         the new attachment is not Melvimex-attachment. Client validation could fail and
    ///         server side validation could fail as well.
    ///     
    ///     At the beginning of the sending proces, the filecount will be stored in an upload
    ///     step and finally, if this count has changed, the uploading step counts as the bool
    ///     'ChangedDuringSend' is set to true.
    ///     If changed, the sending process needs to retry sending from the attachment upload.
    /// </summary>
    public bool ChangedDuringSend { get; set; } = false;

    /// <summary>
    /// Used for resolving concurrency 
    /// </summary>
    public bool CanceledByUser { get; set; } = false;

    public bool SendWithoutChecksClicked { get; set; } = false;
    #endregion properties

    #region wokflow step handling with ChangedDuringSend
    /// <summary>
    /// Polls every 20 ms until no file is both not uploaded and in a non-default status. Files
    /// still in the default EFileStatus are not waited for.
    /// </summary>
    public async Task<bool?> CheckFileUploadsAsync(CancellationToken cancelToken)
    {
        // Snapshot of the file count, compared after the wait to detect files added or removed
        // while uploads were running.
        var initialFileCount = _message.MessageFiles.Files.Count;

        int awaitedCounter = 0;
        while (_message.MessageFiles.Files.Any(f => !f.IsUploaded && f.Status != default(EFileStatus)) && cancelToken.IsCancellationRequested == false)
        {
            // Losing the network ends the wait with false instead of polling forever.
            if (MelvimexCore.Get<NetworkState>().IsConnected == false)
            {
                return false;
            }

            awaitedCounter++;
            // Logs every tenth round, which is about every 200 ms of waiting (10 × 20 ms).
            if (awaitedCounter % 10 == 0)
            {
                var filenames = string.Join(", ", _message.MessageFiles.Files.Where(f => !f.IsUploaded && f.Status != default(EFileStatus)).Select((Func<IMelvimexFile, string>)((IMelvimexFile f) =>
                {
                    return f.Identifier.Name;
                })));
                MelvimexCore.Get<ILogger>().LogMessage(string.Format("Waited {0} rounds. Continue waiting for the upload of {1} files to finish. Checking back in {2} milliseconds. Filenames: [{3}]", new object[]
                {
                    awaitedCounter,
                    _message.MessageFiles.Files.Count((IMelvimexFile f) => !f.IsUploaded),
                    RESTART_UPLOAD_WAIT,
                    filenames
                }), ELogLevel.Info);
            }
            // If the token is cancelled during this delay, Task.Delay throws, so cancellation
            // usually surfaces as an exception rather than through the loop condition.
            await Task.Delay(TimeSpan.FromMilliseconds(20.0), cancelToken);
        }
        // Example: 3 files at the start and 4 after the wait sets the flag. The method still
        // returns true, so the caller learns of the change only through ChangedDuringSend.
        if (initialFileCount != _message.MessageFiles.Files.Count)
        {
            ChangedDuringSend = true;
        }
        return true;
    }

    public async Task<bool?> CheckSecuritySettings(CancellationToken cancelToken)
    {
        // Awaits an already completed task, so the method runs synchronously up to its return.
        await Task.FromResult(0);

        if (cancelToken.IsCancellationRequested)
        {
            return false;
        }

        // Only messages sent with Melvimex need valid security settings.
        if (_message.SendWithMelvimex && !_message.ValidSecuritySettings())
        {
            // The user is about to edit the settings, so the run is marked as changed before the
            // dialog opens.
            ChangedDuringSend = true;

            _melvimexUIController.ShowCompleteSecurityRights(_message);

            // Rechecks after the dialog, so the step fails if the user closed it without
            // completing valid settings.
            return _message.ValidSecuritySettings();
        }

        return true;
    }

    public async Task<bool?> CheckSendConfirmation(CancellationToken cancelToken)
    {
        if (cancelToken.IsCancellationRequested)
        {
            return false;
        }

        if (_message.SendWithMelvimex && SystemConfigurationFacade.CurrentValue.ShowSendConfirmation)
        {
            // Clears the confirmation and then polls every 50 ms until other code sets it back to
            // true. The only way out without confirmation is cancellation, which Task.Delay raises
            // as an exception.
            _message.SendConfirmationValid = false;
            while (!_message.SendConfirmationValid)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(50.0), cancelToken);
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

        // Unsecured files are split by IsAttachedViaMelvimex into two lists for the warning
        // dialog. Together the lists cover every unsecured file.
        IEnumerable<string> filesWarningsInternal = _message.MessageFiles.Files.Where(f => !f.Secured && !f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name);
        IEnumerable<string> filesWarningsExternal = _message.MessageFiles.Files.Where(f => !f.Secured && f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name);
        if (filesWarningsInternal.Any() || filesWarningsExternal.Any())
        {
            var result = _melvimexUIController.ShowFilesNotAllSecuredWarning(filesWarningsInternal, filesWarningsExternal);

            // Any dialog result other than OK, such as Cancel or closing the window, stops
            // sending.
            if (result != DialogResult.OK)
                return false;
        }
        return true;
    }

    public async Task<bool?> CheckValidation(CancellationToken cancelToken)
    {
        try
        {
            // Any exception from revalidation, including cancellation, is swallowed here. After a
            // 20 ms pause the step reports null instead of failing.
            await _message.Validation.RevalidateEnvelopeAsync(cancelToken);
        }
        catch
        {
            await Task.Delay(TimeSpan.FromMilliseconds(20.0), cancelToken);

            return null;
        }

        // Revalidation finished, so the result depends only on whether cancellation was requested
        // meanwhile.
        return !cancelToken.IsCancellationRequested;
    }

    public async Task<bool?> CheckViolations(CancellationToken cancelToken)
    {
        // Snapshot of unhandled validation actions. The loop and the finally block compare against
        // it to see whether the user dealt with any action during the wait.
        var actionsCount = _message.Validations.ActionList.Count((IMelvimexValidationAction a) => !a.Handled);
        int fileCount = _message.MessageFiles.Files.Count;
        try
        {
            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }

            // Waits in 20 ms rounds for the validations to become valid, and gives up with false
            // if the network drops.
            while (!_message.Validations.IsValid && !cancelToken.IsCancellationRequested)
            {
                if (MelvimexCore.Get<NetworkState>().IsConnected == false)
                {
                    return false;
                }

                await Task.Delay(TimeSpan.FromMilliseconds(20.0), cancelToken);
                // Example: 2 unhandled actions at the start, and the user handles one, leaving 1.
                // The flag is set and null returned so the send restarts. With 0 at the start,
                // only a lost validated state ends the loop early.
                if (!_message.Validation.IsValidated || (actionsCount > 0 && actionsCount != _message.Validations.ActionList.Count((IMelvimexValidationAction a) => !a.Handled)))
                {
                    ChangedDuringSend = true;
                    return null;
                }
            }
        }
        finally
        {
            // Runs on every exit, including the early returns and exceptions from Task.Delay, so
            // any change to action or file counts during the step always flags the run.
            if (actionsCount != _message.Validations.ActionList.Count((IMelvimexValidationAction a) => !a.Handled))
            {
                ChangedDuringSend = true;
            }
            if (fileCount != _message.MessageFiles.Files.Count)
            {
                ChangedDuringSend = true;
            }
        }
        return _message.Validations.IsValid;
    }

    public void LogSentWithoutMelvimex()
    {
        // CreateDraft(true) differs from the false argument used for finalization and metadata.
        // The request is handed to RunAndForget, not awaited here.
        if (!_message.IsHighlyConfidentialMessage)
        {
            // Highly confidential messages are never reported as sent without Melvimex.
            var data = new Melvimex.Communication.Api.Resources.Drafts.Sent.PostRequestParameter()
            {
                Draft = _message.Conversation.CreateDraft(true)
            };
            RunAndForget(() => MelvimexCore.Get<IApiService>()
                .Request<Melvimex.Communication.Api.Resources.Drafts.Sent.PostResponse>(apiClient => apiClient.Drafts.Sent.Post(data), _message.Account));
        }
    }
    #endregion wokflow step handling with ChangedDuringSend

    #region sending methods
    public bool CheckIfNormailMailHasIssues()
    {
        // Short-circuits left to right and returns true as soon as one quick check fails. None of
        // these checks waits or shows UI.
        return !QuickCheckFileUploads() || !QuickCheckUserFileWarnings() || !QuickCheckViolations();
    }

    public async Task<bool> SendToMelvimex(CancellationToken cancelToken, bool waitForChanges = true)
    {
        // Reply endpoints need the server conversation id in the request, so a reply without it
        // fails before any waiting or API call.
        if (IsReplyWithoutConversationID)
        {
            _melvimexLogReporter.LogMessage("Failed to send to Melvimex: Message was reply without conversationID", ELogLevel.Warn);
            _melvimexUIController.ShowSendFailedDialog(_message);
            return false;
        }

        try
        {
            // True means the wait ended by cancellation or by the message switching away from
            // Melvimex, and either way nothing is sent.
            bool waitingForChanges = await ChangesInEmailSending(cancelToken, waitForChanges);
            if (waitingForChanges)
            {
                return false;
            }
            // Checked after the wait because the user may turn Melvimex off while it runs.
            if (!_message.SendWithMelvimex)
            {
                return false;
            }
            // Both calls get default(CancellationToken), so once the wait has passed, cancelToken
            // no longer affects the finalize request. A null result (retry or unexpected status)
            // counts as not sent.
            bool? flag = _message.Conversation.IsReply
                ? await SendAsReply(default(CancellationToken))
                : await SendAsNew(default(CancellationToken));
            return flag == true;
        }
        catch (Exception exception)
        {
            // Exceptions from waiting or sending are logged with the account and reported as a
            // plain false.
            _melvimexLogReporter.LogException(exception, ELogLevel.Error, _message?.Account);

            return false;
        }
    }

    public async Task<bool?> CheckIfAllowedToSendWithoutMelvimex(CancellationToken cancelToken)
    {
        // The loop waits while a change is flagged for a message not sent with Melvimex. It returns
        // true once either condition clears. Cancellation is checked between 100 ms delays.
        while (ChangedDuringSend && !_message.SendWithMelvimex)
        {
            if (cancelToken.IsCancellationRequested)
            {
                return false;
            }
            // The delay takes no token, so cancellation is noticed at most about 100 ms late.
            await Task.Delay(100);
        }
        return true;
    }

    public async Task<bool?> SendWithMailSubmission(CancellationToken cancelToken, bool waitForChanges = true)
    {
        if (IsReplyWithoutConversationID)
        {
            _melvimexLogReporter.LogMessage("Failed to send to Melvimex with AMS: Message was reply without conversationID", ELogLevel.Warn);
            _melvimexUIController.ShowSendFailedDialog(_message);
            return false;
        }

        try
        {
            // Same gate as in SendToMelvimex. The method makes no API call itself and only
            // prepares the conversation for GetMetadataForMailSubmissionAsync.
            bool waitingForChanges = await ChangesInEmailSending(cancelToken, waitForChanges);
            if (waitingForChanges)
            {
                return false;
            }
            if (!_message.SendWithMelvimex)
            {
                return false;
            }
            var conversation = _message.Conversation;
            // A missing list becomes an empty list. QuotedMessageIds is therefore
            // non-null afterwards, and a new-message index computed from it is 0 + 1 = 1.
            if (conversation.QuotedMessageIds == null)
            {
                var conversation2 = conversation;
                var source = new List<long>();
                var quotedMessageIds = source;
                conversation2.QuotedMessageIds = quotedMessageIds;
            }
            return true;
        }
        catch (Exception exception)
        {
            _melvimexLogReporter.LogException(exception, ELogLevel.Error, _message?.Account);

            return false;
        }
    }

    /// <summary>
    /// May return null despite the declared type, because both helpers return null when access is
    /// missing or the server response is not OK.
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
    /// Clears only the two workflow flags. The conflict retry counter and SendWithoutChecksClicked
    /// stay as they are.
    /// </summary>
    public void ResetSendingWorkflowProperties()
    {
        ChangedDuringSend = false;
        CanceledByUser = false;
    }
    #endregion sending methods

    #region helper methods from sending process
    private async Task<IMelvimexMetadata?> GetMetadataForMailSubmissionReplyAsync(CancellationToken cancelToken)
    {
        // Without full access to the incoming conversation, no reply metadata is requested and the
        // result is null.
        if (!_message.Conversation.IncomingFullAccess)
        {
            return null;
        }
        var response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
        apiClient.Conversations.ConversationByUuid.Draft.Metadata.Post(
            _message.Conversation.OnServerID,
            _message.Conversation.CreateMetadataPostRequestParameter(),
            cancelToken),
        _message.Account);
        if (response.HasOKContent())
        {
            // The reply takes the next position in the conversation. Example: 4 messages so far
            // gives MessageIndex 5.
            _message.MessageIndex = _message.Conversation.TotalNumberOfMessagesInConversation + 1;
            _message.Conversation.IncomingMessage.Conversation.CertainChange();
            // The metadata carries the existing server conversation id, unlike the new-message
            // path, which uses the id returned by the server.
            return new MelvimexMetadata(response.ContentOK.Metadata.Name, response.ContentOK.Metadata.Content, _message.Conversation.OnServerID);
        }
        return null;
    }

    private async Task<IMelvimexMetadata?> GetMetadataForMailSubmissionNewAsync(CancellationToken cancelToken)
    {
        // Parts of this path depend on the rest of the message, so the new draft is built with
        // false as for finalization.
        var draft = _message?.Conversation?.CreateDraft(false);

        var response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
        apiClient.Drafts.Metadata.Post(
            new Melvimex.Communication.Api.Resources.Drafts.Metadata.PostRequestParameter
            {
                Draft = draft,
                FilesInfo = _message.MessageFiles.FilesOnServer
                .Select(f => new CommonFileInfo
                {
                    FileId = f.OnServerID,
                    SmtpOverridden = !f.IsAttachedViaMelvimex
                })
                .ToList()
            },
            cancelToken),
        _message.Account);

        if (response.HasOKContent())
        {
            // A new conversation counts the quoted messages before it. Example: 3 quoted ids gives
            // index 4, and a null list gives 1.
            _message.MessageIndex = (_message.Conversation.QuotedMessageIds?.Count() ?? 0) + 1;
            return new MelvimexMetadata(response.ContentOK.Metadata.Name, response.ContentOK.Metadata.Content, response.ContentOK.ConversationId);
        }

        // A conflict means the server rejected the envelope. The user sees the dialog and the body
        // is logged, but there is no automatic retry on this path.
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            _melvimexUIController.ShowInvalidEnvelopeDialog();
            string body = string.Empty;
            try
            {
                // A body that cannot be read is logged, and the conflict message then logs an
                // empty body.
                body = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, _message?.Account);
            }
            _melvimexLogReporter.LogMessage("Sending failed with the conflict: " + body);
        }

        return null;
    }

    private async Task<bool> ChangesInEmailSending(CancellationToken cancelToken, bool waitForChanges)
    {
        // & on two bools gives the same result as && here. With waitForChanges false the loop is
        // skipped and the method returns false at once.
        while (ChangedDuringSend & waitForChanges)
        {
            if (cancelToken.IsCancellationRequested)
            {
                // Cancel the complete process => element send failed.
                return true;
            }

            // Waits for other code to clear ChangedDuringSend, because nothing in this loop clears
            // it.
            await Task.Delay(100);

            if (!_message.SendWithMelvimex)
            {
                // Normal mail => the mail client will retry handling.
                return true;
            }
        }

        return false;
    }

    private void LogAnalyticsEventSendWithMelvimex(IMelvimexMessageOutlookEmail message, string? conversationId = null)
    {
        var analyticsEvent = EventCreator.CreateSentWithMelvimexEvent(message, conversationId);
        var context = new ContextMelvimexMessageSent
        {
            AttachmentContext = ContextCreator.CreateAttachmentContext(message.MessageFiles.Files),
            BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(message.Validations.ActionList),
            BusinessRuleViolationContextPlatform = null,
            ConversationContext = Core.Analytics.Creator.ContextCreator.CreateConversationContext(message?.Conversation?.IncomingMessage?.Conversation?.ConversationId ?? conversationId),
            DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(message.Account),
            OrganizationContextPlatform = null,
            RecipientContextClient = ContextCreator.CreateRecipientContext(message.Recipients.Recipients, message.Account.EmailAddress.Canonical),
            ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(message, false),
            ZofpInstanceContextClient = Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
        };
        // The logger is fetched with ?., so if none is registered the event is dropped and no
        // error is raised.
        MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEventInQueue(analyticsEvent, analyticsEvent.GetSchema(), context, message?.Account?.AccountId);
    }
    #endregion "helper methods from sending process

    #region quick methods used at conclusion
    private bool QuickCheckFileUploads()
    {
        // Stricter than CheckFileUploadsAsync because it looks at status, not IsUploaded. Any
        // secured file not yet OnServer fails, whatever its upload progress.
        return !_message.MessageFiles.Files.Any(f => f.Secured && f.Status != EFileStatus.OnServer);
    }

    private bool QuickCheckUserFileWarnings()
    {
        // Same split as in CheckUserFileWarnings but without a dialog. Since the two lists cover
        // every unsecured file, this is true only when every file is secured.
        var filesWarningsInternal = _message.MessageFiles.Files.Where(f => !f.Secured && !f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name).ToList();
        var filesWarningsExternal = _message.MessageFiles.Files.Where(f => !f.Secured && f.IsAttachedViaMelvimex).Select(f => f.Identifier.Name).ToList();
        return filesWarningsInternal.Count == 0 && filesWarningsExternal.Count == 0;
    }

    private bool QuickCheckViolations()
    {
        // Reads the current state once, without the waiting in CheckViolations.
        return _message.Validations.IsValid;
    }
    #endregion quick methods used at conclusion

    #region reply checks
    private bool IsReplyWithoutConversationID => _message.Conversation.IsReply && _message.Conversation.OnServerID == null;
    #endregion

    #region sending logic with calls to api
    private async Task<bool?> SendAsNew(CancellationToken cancelToken)
    {
        _melvimexLogReporter.LogMessage("Sending new message.");

        var response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
            apiClient.Drafts.Finalize.Post(
                new Melvimex.Communication.Api.Resources.Drafts.Finalize.PostRequestParameter
                {
                    Draft = _message.Conversation.CreateDraft(false),
                    NotificationSuppressions = _message.MelvimexMessageId == null
                        ? null
                        : MelvimexCore.Get<ISigningOrderProvider>().GetNotificationSuppressionsList(_message.MelvimexMessageId.MessageId)?.ToList()
                },
                cancelToken),
        _message.Account);
        _melvimexLogReporter.LogMessage("SendAsNew result obtained.");
        if (response.HasOKContent())
        {
            // Stores the conversation id from the server on the local conversation.
            _message.Conversation.OnServerID = response.ContentOK.Conversation;
            _message.MessageIndex = (_message.Conversation.QuotedMessageIds?.Count() ?? 0) + 1;

            LogAnalyticsEventSendWithMelvimex(_message, response.ContentOK.Conversation);

            var body = await response.RawContent.ReadAsStringAsync().ConfigureAwait(false);
            _melvimexLogReporter.LogMessage($"Draft finalization result: {response.StatusCode}. Content received: {body}");
            return true;
        }
        // Conflict handling: the first three conflicts of this instance return null to force
        // revalidation, and from the fourth on the user sees the invalid envelope dialog and the
        // result is false.
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            if (ShouldRetryValidation())
            {
                _melvimexLogReporter.LogMessage("Canceling sending to force revalidation after conflicting response.", ELogLevel.Warn);
                return null;
            }

            _melvimexUIController.ShowInvalidEnvelopeDialog();
            string body = string.Empty;
            try
            {
                body = await response.RawContent.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, _message?.Account);
            }
            body = await response.RawContent.ReadAsStringAsync().ConfigureAwait(false);
            _melvimexLogReporter.LogMessage($"Draft finalization result: {response.StatusCode}. Content received: {body}");
            return false;
        }
        string body2 = string.Empty;
        try
        {
            body2 = await response.RawContent.ReadAsStringAsync().ConfigureAwait(false);
        }
        catch (Exception ex2)
        {
            _melvimexLogReporter.LogException(ex2, ELogLevel.Error, _message?.Account);
        }
        _melvimexLogReporter.LogMessage($"Draft finalization result: {response.StatusCode}. Content received: {body2}");
        // Any other non-OK status is logged with its body and returns null, which SendToMelvimex
        // treats as not sent.
        return null;
    }

    private async Task<bool?> SendAsReply(CancellationToken cancelToken)
    {
        _melvimexLogReporter.LogMessage("Sending reply.");
        // Without full access to the incoming conversation the reply is refused at once with
        // false, and no request is made.
        if (!_message.Conversation.IncomingFullAccess)
        {
            return false;
        }
        var response = await MelvimexCore.Get<IApiService>().Request(apiClient =>
        apiClient.Conversations.ConversationByUuid.Draft.Finalize.Post(
            _message.Conversation.OnServerID,
            _message.Conversation.CreatePostRequestParameter(),
            cancelToken),
        _message.Account);
        _melvimexLogReporter.LogMessage("SendAsReply result obtained.");
        if (response.HasOKContent())
        {
            // For replies the server assigns the message index directly, instead of it being
            // counted locally as for new messages.
            _message.MessageIndex = response.ContentOK.MessageId;
            _message.Conversation.IncomingMessage.Conversation.CertainChange();

            LogAnalyticsEventSendWithMelvimex(_message);

            // The body is read by blocking on the task instead of awaiting it, the same pattern as
            // the other reads in this method.
            var body = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _melvimexLogReporter.LogMessage($"Draft finalization result: {response.StatusCode}. Content received: {body}");
            return true;
        }
        if (response.StatusCode == HttpStatusCode.Conflict)
        {
            if (ShouldRetryValidation())
            {
                _melvimexLogReporter.LogMessage("Canceling sending to force revalidation after conflicting response.", ELogLevel.Warn);
                return null;
            }

            _melvimexUIController.ShowInvalidEnvelopeDialog();
            string body = string.Empty;
            try
            {
                body = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, _message?.Account);
            }
            _melvimexLogReporter.LogMessage($"Draft finalization result: {response.StatusCode}. Content received: {body}");
            return false;
        }
        string body2;
        try
        {
            // The log call sits inside the try, so if reading fails only the exception is logged,
            // not the status line.
            body2 = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _melvimexLogReporter.LogMessage($"Draft finalization result: {response.StatusCode}. Content received: {body2}");
        }
        catch (Exception ex2)
        {
            _melvimexLogReporter.LogException(ex2, ELogLevel.Error, _message?.Account);
        }
        return null;
    }

    private bool ShouldRetryValidation()
    {
        // Increments before comparing. Calls 1 to 3 return true (1, 2 and 3 are at most 3), and
        // call 4 returns false, as does every later call.
        _conflictRetryCounter++;
        return _conflictRetryCounter <= _maxConflictRetries;
    }
    #endregion sending logic with calls to api
}
