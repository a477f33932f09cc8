/*
 * Tracks server-side validation of one Outlook draft message. It runs validation requests on a
 * background cancelable task, keeps the returned violations, and exposes filtered views and
 * outcome flags. The entry points RevalidateEnvelope, ValidateEnvelopeIfNotValidated and
 * RevalidateEnvelopeAsync first cancel any running validation and then queue StartValidation,
 * which may wait a delay and then calls ValidateImpl. ValidateImpl runs one pass at a time under a
 * lock, through a retry policy, and picks reply or new-conversation validation. Those validators
 * set IsValidated, IsValidatedAsCorrectMessageContent and ValidationError, store violations
 * through SetViolations, and log analytics for violations that appeared or disappeared since the
 * previous result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Common;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Analytics.Creator;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Extensions.Analytics;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Communication;
using Melvimex.Internal.Analytics.Creator;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.Validation;

namespace Melvimex.Internal.Models;

/// <summary>
/// Implements two interfaces that share the name IMelvimexMessageValidation, one from
/// Melvimex.Internal.Models.Interfaces and one from Melvimex.Validation, so both are written fully
/// qualified.
/// </summary>
[Obsolete("Use MelvimexDraftMessageValidator instead.")]
public class MelvimexMessageValidation : MelvimexBase, Melvimex.Internal.Models.Interfaces.IMelvimexMessageValidation, Melvimex.Validation.IMelvimexMessageValidation
{
    /// <summary>
    /// The message being validated; its MonitoringEnabled, Account, Conversation and
    /// IsHighlyConfidentialMessage decide whether a run happens and which endpoint it calls.
    /// </summary>
    private readonly Melvimex.Internal.Models.Interfaces.IMelvimexMessageOutlookEmail _message;
    /// <summary>
    /// Held by ValidateImpl so that two runs never overlap, for example while a cancelled run is
    /// still finishing its request.
    /// </summary>
    private readonly object _validateLock;
    /// <summary>
    /// The single background runner: CancelValidation cancels it, ValidateEnvelope and
    /// RevalidateEnvelopeAsync start work on it, and Close waits briefly for leftover work.
    /// </summary>
    private readonly Melvimex.Internal.Utils.CancelableTask _validationTask;

    /// <summary>
    /// Wait applied by StartValidation only when it is called with waitBeforeValidation true; it is
    /// assigned only by EnableDelayBeforeNextValidation.
    /// </summary>
    private TimeSpan _delayTillNextValidation;


    private bool _isValidatedAsCorrectMessageContent;
    private bool _isValidated;
    /// <summary>
    /// Collects earlier violations whose Id is missing from a later result; LogBackendBRAnalytics
    /// appends to it and no member here removes entries.
    /// </summary>
    private readonly List<Violation> _untriggeredValidationResults = [];
    /// <summary>
    /// The violation list that was current before the latest SetViolations call;
    /// LogBackendBRAnalytics diffs it against _violations.
    /// </summary>
    private List<Violation>? _previousViolations;
    /// <summary>
    /// Null until SetViolations first stores a changed set; after a clear it holds an empty list
    /// rather than null.
    /// </summary>
    private List<Violation>? _violations;

    /// <summary>
    /// Always returns a new empty list.
    /// </summary>
    public IReadOnlyList<Violation> HumanErrorDetectionResults => new List<Violation>().AsReadOnly();

    public bool IsValidatedAsCorrectMessageContent
    {
        // ANDed with _isValidated so that a true content flag from an earlier run is not reported
        // once the message has been invalidated.
        get => _isValidated && _isValidatedAsCorrectMessageContent;
        private set
        {
            // Raises the change notification only on a real change, so repeated assignments of the
            // same value stay silent.
            if (_isValidatedAsCorrectMessageContent == value)
            {
                return;
            }

            _isValidatedAsCorrectMessageContent = value;
            OnPropertyChanged(Melvimex.Common.Model.EPropertyChanged.IsValidatedAsCorrectMessageContent);
        }
    }

    public bool IsValidated
    {
        get => _isValidated;
        set
        {
            if (value != _isValidated)
            {
                _isValidated = value;
            }

            // Setting false also forces the content flag to false, through its setter so that
            // listeners are notified; setting true leaves the content flag as it was. No
            // notification is raised for IsValidated itself.
            if (!_isValidated)
            {
                IsValidatedAsCorrectMessageContent = false;
            }
        }
    }

    public bool NoValidation { get; private set; }

    /// <summary>
    /// Returns the security validation results for the opened message. If message is highly confidential results will be empty.
    /// </summary>
    public IReadOnlyList<Violation> SecurityComplianceResults
    {
        get
        {
            // Only SecurityCompliance and Unknown violations are returned, and none for a highly
            // confidential message; each call builds a new filtered copy.
            if (_violations != null && !_message.IsHighlyConfidentialMessage)
            {
                return _violations
                    .Where(v => v.ViolationCategory == EViolationCategory.SecurityCompliance
                                || v.ViolationCategory == EViolationCategory.Unknown)
                    .ToList().AsReadOnly();
            }

            return new List<Violation>().AsReadOnly();
        }
    }

    /// <summary>
    /// Read-only wrapper over the live list, so it reflects entries added later.
    /// </summary>
    public IReadOnlyList<Violation> UntriggeredValidationResults => _untriggeredValidationResults.AsReadOnly();

    public bool ValidatedLastBody { get; set; }

    /// <summary>
    /// True after a failed run; both validators reset it to false just before sending a request.
    /// </summary>
    public bool ValidationError { get; private set; }

    /// <summary>
    /// Starts with the configured delay enabled, so the first delayed run waits.
    /// </summary>
    public MelvimexMessageValidation(IMelvimexMessageOutlookEmail message)
        : base()
    {
        _validationTask = new CancelableTask();
        _validateLock = new object();

        _message = message;
        EnableDelayBeforeNextValidation();
    }

    public void CancelValidation()
    {
        // Exceptions are logged and swallowed so that callers can go on to start a new run.
        try
        {
            _validationTask.Cancel();
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogError($"Cancelling validation failed: {ex.Message}", ex, account: _message?.Account);
        }
    }

    public void Clear()
    {
        // Checked before invalidating because SetViolations(null) with no stored violations would
        // take its unchanged path and set IsValidated back to true.
        var wasCleared = _violations?.Count > 0;

        InvalidateEnvelope();

        if (wasCleared)
        {
            SetViolations(null);
        }
    }

    public void InvalidateEnvelope()
    {
        // Only the flags change here: no running task is cancelled and the stored violations are
        // kept.
        IsValidated = false;

        _melvimexLogReporter.LogMessage($"Message with id {_message.MelvimexMessageId} is invalidated");
    }

    public override async Task Close()
    {
        await base.Close();

        // Gives outstanding validation work up to 2 seconds to finish after the base close.
        _validationTask.WaitForOldTasks(TimeSpan.FromSeconds(2));
    }

    public void RevalidateEnvelope()
    {
        // Invalidating before starting means both flags read false while the new run is pending.
        try
        {
            CancelValidation();
            InvalidateEnvelope();
            ValidateEnvelope();
        }
        catch (TaskCanceledException ex)
        {
            _melvimexLogReporter.LogException(ex, account: _message?.Account);
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogError($"Starting validation failed: {ex.Message}", ex, account: _message?.Account);
        }
    }

    public void EnableDelayBeforeNextValidation()
    {
        _delayTillNextValidation = Resources.MinTimeBeforeNextValidationInSeconds;
    }

    /// <summary>
    /// Sets NoValidation to true for the scope. Disposing the result gives the delegate the value
    /// saved here, so the earlier value is restored.
    /// </summary>
    public DisposableAction<bool> NoValidating()
    {
        // Scopes restore in reverse order. Example: NoValidation is false; the outer scope saves
        // false and sets true; an inner scope saves true; disposing the inner scope restores true,
        // then disposing the outer one restores false.
        var altered = NoValidation;
        NoValidation = true;
        return new DisposableAction<bool>(altered, disposing => { NoValidation = disposing; });
    }

    public void ValidateEnvelopeIfNotValidated()
    {
        // Already-validated messages are skipped; otherwise the run is queued with the delay and
        // the flags are not reset first.
        if (IsValidated)
        {
            return;
        }

        try
        {
            CancelValidation();
            ValidateEnvelope();
        }
        catch (TaskCanceledException ex)
        {
            _melvimexLogReporter.LogException(ex, account: _message?.Account);
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogError($"Starting validation failed: {ex.Message}", ex, account: _message?.Account);
        }
    }

    /// <summary>
    /// Runs without the delay and awaits the queued work. It does not invalidate first, so earlier
    /// flags remain until the run sets them; cancellation happens even when monitoring is off.
    /// </summary>
    public async Task RevalidateEnvelopeAsync(CancellationToken token)
    {
        CancelValidation();

        if (!_message.MonitoringEnabled)
        {
            return;
        }
        await _validationTask.StartNew(t => { StartValidation(t, false); }, token);
    }

    private void LogBackendBRAnalytics()
    {
        // Nothing is logged after an error, or when either list is empty, so a first result or a
        // result that becomes empty produces no events.
        if (ValidationError)
        {
            return;
        }

        if (_violations == null || _violations.Count <= 0)
        {
            return;
        }

        if (_previousViolations == null || _previousViolations.Count <= 0)
        {
            return;
        }

        // New and removed rules are matched by BusinessRuleId. Example: previous {A rule1, B
        // rule2}, current {A rule1, C rule3} gives NewInstance for C and RemovedInstance for B.
        _violations
            .Where(v => _previousViolations.Select(pvr => pvr.BusinessRuleId).Contains(v.BusinessRuleId) == false)
            .Map(v => LogBusinessRuleTrigger(v, BusinessRuleViolationChanged.EViolationChangeType.NewInstance));

        _previousViolations
            .Where(v => _violations.Select(pvr => pvr.BusinessRuleId).Contains(v.BusinessRuleId) == false)
            .Map(v => LogBusinessRuleTrigger(v, BusinessRuleViolationChanged.EViolationChangeType.RemovedInstance));

        // Matches by Id rather than BusinessRuleId. In the example above, B is appended. When
        // SetViolations took its unchanged path both lists are the same object, so nothing is
        // added or logged.
        _untriggeredValidationResults.AddRange(_previousViolations.Where(prev => _violations.Any(cur => cur.Id == prev.Id) == false).ToList());
    }

    private void LogBusinessRuleTrigger(Violation violation, BusinessRuleViolationChanged.EViolationChangeType changeType)
    {
        // Every event is tagged as a backend_service rule and carries the violation's show-stopper
        // flag, level and type.
        var @event = Melvimex.Internal.Analytics.Creator.EventCreator.CreateBusinessRuleViolationChangedEvent(violation.ShowStopper, violation.BusinessRuleId, BusinessRuleViolationChanged.EBusinessRuleType.backend_service, violation.ViolationLevel, changeType, violation.ViolationType);

        var contextEvent = new ContextBusinessRuleViolationChanged()
        {
            BusinessRuleViolationContextClient = Melvimex.Internal.Analytics.Creator.ContextCreator.CreateBusinessRuleViolationContextClient(_message.Validations.ActionList),
            DelegationContext = Melvimex.Core.Analytics.Creator.ContextCreator.CreateDelegationContext(_message.Account),
            ZofpDraftContextClient = Melvimex.Internal.Analytics.Creator.ContextCreator.CreateZofpDraftContext(_message, false),
            ZofpInstanceContextClient = Melvimex.Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
        };

        // The event is queued only when an IAnalyticsLogger is resolved; otherwise it is dropped
        // silently.
        MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEventInQueue(@event, @event.GetSchema(), contextEvent, _message?.Account?.AccountId);
    }

    private void StartValidation(CancellationToken token, bool waitBeforeValidation = true)
    {
        // This method and ValidateImpl block on async work, so running under a synchronization
        // context could deadlock; that case is only logged, not prevented.
        if (SynchronizationContext.Current != null)
        {
            _melvimexLogReporter.LogMessage("Expected this to be synchronization context-free");
        }

        try
        {
            if (!_message.MonitoringEnabled)
            {
                return;
            }

            if (waitBeforeValidation && _delayTillNextValidation.TotalMilliseconds > 0)
            {
                // Blocks the worker thread for the delay. Cancelling during the wait throws, and
                // the catch below then returns quietly.
                Task.Delay(_delayTillNextValidation, token).Wait();
            }

            ValidateImpl(token);
        }
        catch (Exception ex)
        {
            // Exceptions raised after cancellation are expected from an aborted run and are not
            // logged.
            if (token.IsCancellationRequested)
            {
                return;
            }

            _melvimexLogReporter.LogError($"Starting validation failed: {ex.Message}", ex, account: _message?.Account);
        }
    }

    private async Task<bool> ValidateConversation(CancellationToken cancelToken)
    {
        // Monitoring off or a highly confidential message sends no request: monitoring and
        // auto-send are recalculated from the domain rules and true is returned.
        if (!_message.MonitoringEnabled || _message.IsHighlyConfidentialMessage)
        {
            _message.SetMonitoring(MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldEnableMonitoring(_message), MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldAutoEnableSendingViaMelvimex(_message));
            return true;
        }

        // Sign-in is attempted only when an account exists and is logged out; a null account
        // reaches the validators, which report it as an error.
        if (_message.Account?.IsLoggedIn == false)
        {
            await MelvimexCore.Get<IAutoSignInManager>().TryAutoSignIn(_message.Account, true);
        }

        return _message.Conversation.IsReply
                ? await ValidateNewReplyMessage(cancelToken)
                : await ValidateNewConversation(cancelToken);
    }

    private void ValidateEnvelope()
    {
        // The queued task is not awaited, so exceptions end up in StartValidation's catch.
        if (_message.MonitoringEnabled)
        {
            _validationTask.StartNew(t => { StartValidation(t, true); });
        }
    }

    private void ValidateImpl(CancellationToken cancelToken)
    {
        if (SynchronizationContext.Current != null)
        {
            _melvimexLogReporter.LogMessage("Expected this to be synchronization context-free");
        }

        // An await is not allowed inside a lock statement, so the async validation is waited on
        // synchronously while the lock is held.
        lock (_validateLock)
        {
            // Checked after acquiring the lock so that a run cancelled while waiting for the lock
            // stops before any request.
            cancelToken.ThrowIfCancellationRequested();
            // Resolves a bool-result policy with arguments 5 and false. The validators return
            // false only for a request timeout or a 202 Accepted response, and true in every other
            // case.
            var policy = MelvimexCore.Get<IRetryManager>().GetPolicyForResultHandling<bool>(5, false);
            policy.Execute(() => ValidateConversation(cancelToken).GetAwaiter().GetResult());
        }
    }

    private async Task<bool> ValidateNewConversation(CancellationToken cancelToken)
    {
        // A run cancelled before it starts returns true without touching any state.
        if (cancelToken.IsCancellationRequested)
        {
            _melvimexLogReporter.LogMessage("Validation of new conversation cancellation was requested.");
            return true;
        }

        if (!_message.MonitoringEnabled)
        {
            _melvimexLogReporter.LogMessage("Canceling validation of new conversation since monitoring is not enabled.");
            return true;
        }

        // A null account counts as finished but failed: validated, not correct, error set.
        if (_message.Account == null)
        {
            _melvimexLogReporter.LogMessage($"The account for the message with id {_message.MelvimexMessageId} is null.", ELogLevel.Error);
            IsValidated = true;
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            return true;
        }

        // Reset before the request so that a successful run clears an earlier failure.
        ValidationError = false;

        var draft = _message.Conversation.CreateDraft(true);

        var validateTask = MelvimexCore.Get<IApiService>().Request(apiClient =>
            apiClient.Drafts.Validation.Put(new Melvimex.Communication.Api.Resources.Drafts.Validation.PutRequestParameter()
            {
                Draft = draft,
            }, cancelToken), _message.Account);


        Melvimex.Communication.Api.Resources.Drafts.Validation.PutResponse response;
        try
        {
            // Any exception, including timeout or cancellation thrown here, is treated as a
            // finished but failed validation and returns true.
            response = await validateTask.WithTimeout(Resources.DraftValidateApiTimeout);
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogMessage($"Validation failed => IsCancellationRequested: {cancelToken.IsCancellationRequested}");
            _melvimexLogReporter.LogError($"Validation failed: {ex.Message}", ex, account: _message?.Account);
            IsValidated = true;
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            return true;
        }

        // A cancelled request while the caller's token is still active is treated as a timeout and
        // returns false.
        if (validateTask.IsCanceled && !cancelToken.IsCancellationRequested)
        {
            _melvimexLogReporter.LogMessage($"Draft validation timed out after {Resources.DraftValidateApiTimeout.TotalSeconds} seconds.", ELogLevel.Warning);
            return false;
        }

        // A response with OK content that arrives after cancellation falls through to the checks
        // below instead of being applied.
        if (response.HasOKContent() && !cancelToken.IsCancellationRequested)
        {
            IsValidated = true;
            IsValidatedAsCorrectMessageContent = response.ContentOK.ValidDraft;


            var contentOkString = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {contentOkString}");

            // Must run before LogBackendBRAnalytics, which diffs the lists that SetViolations
            // updates.
            SetViolations(response.ContentOK.Violations.ToList());
            LogBackendBRAnalytics();
            return true;
        }
        else if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
        {
            // For Accepted, violations are applied only when some are present; false is returned
            // either way, and IsValidated is otherwise left unchanged.
            if (response.ContentAccepted?.Violations?.Count > 0)
            {
                IsValidated = true;
                IsValidatedAsCorrectMessageContent = response.ContentAccepted.ValidDraft;

                SetViolations(response.ContentAccepted.Violations.ToList());
                LogBackendBRAnalytics();
            }

            var contentAcceptedString = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {contentAcceptedString}");

            return false;
        }
        else
        {
            // IsValidated is not set on this path, but SetViolations(null) sets it to true when no
            // violations were stored.
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            SetViolations(null);

            // A failure while reading the body is only logged, so the result stays true.
            try
            {
                var contentString = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {contentString}");
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, account: _message?.Account);
            }

            return true;
        }
    }

    private void SetViolations(List<Violation>? newViolations)
    {
        // Null and empty count as the same. The two Id checks compare the sets in both directions:
        // old {1,2} and new {2,1} are unchanged, while old {1,2} and new {1} are changed.
        // Duplicate Ids are not counted, so {1,1} equals {1}.
        var bothNull = (newViolations == null || newViolations.Count == 0) && (_violations == null || _violations.Count == 0);
        var allOldViolationsFound = newViolations != null && _violations != null && newViolations.All(v => _violations.Any(_v => _v.Id == v.Id));
        var allNewViolationsAreOld = newViolations != null && _violations != null && _violations.All(_v => newViolations.Any(v => v.Id == _v.Id));

        if (bothNull || (allOldViolationsFound && allNewViolationsAreOld))
        {
            // On the unchanged path no notification is raised and the previous list becomes the
            // same object as the current one.
            _previousViolations = _violations;
            IsValidated = true;
            _melvimexLogReporter.LogMessage($"Message with id {_message.MelvimexMessageId} is validated: No new violations found or violations do not overlap.");
            return;
        }

        if (newViolations == null)
        {
            _melvimexLogReporter.LogMessage("Clearing violations");
            // Stored as an empty list so that readers of _violations see no entries rather than
            // null.
            newViolations = new List<Violation>();
        }
        else
        {
            _melvimexLogReporter.LogMessage($"Setting {newViolations.Count} violations");
        }

        // The old list is kept for the analytics diff before the new one replaces it.
        _previousViolations = _violations;
        _violations = newViolations;

        OnPropertyChanged(Melvimex.Common.Model.EPropertyChanged.Validations);
    }

    private async Task<bool> ValidateNewReplyMessage(CancellationToken cancelToken)
    {
        if (cancelToken.IsCancellationRequested)
        {
            _melvimexLogReporter.LogMessage("Validation of new reply cancellation was requested.");
            return true;
        }

        // A reply needs an account, a server conversation ID, reply status and full incoming
        // access; if any is missing the run is marked as a failed validation.
        if (_message.Account == null || _message.Conversation.OnServerID == null || !_message.Conversation.IsReply || !_message.Conversation.IncomingFullAccess)
        {
            _melvimexLogReporter.LogMessage($"The reply message with id {_message.MelvimexMessageId} is not valid.", ELogLevel.Error);
            IsValidated = true;
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            return true;
        }

        ValidationError = false;

        var draft = _message.Conversation.CreateConversationDraft(true);

        // Unlike new conversations, the draft goes to the conversation's own endpoint together
        // with the incoming download grant.
        var validateTask = MelvimexCore.Get<IApiService>().Request(apiClient =>
            apiClient.Conversations.ConversationByUuid.Draft.Validation.Put(_message.Conversation.OnServerID, new Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Validation.PutRequestParameter()
            {
                Draft = draft,
                DownloadGrantToken = _message.Conversation.IncomingDownloadGrant
            }, cancelToken), _message.Account);

        Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Validation.PutResponse response;
        try
        {
            response = await validateTask.WithTimeout(Resources.DraftValidateApiTimeout);
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogError($"Validation failed: {ex.Message}", ex, account: _message?.Account);

            IsValidated = true;
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            return true;
        }

        // Handled like the new-conversation path, but the timeout is logged at error level.
        if (validateTask.IsCanceled && !cancelToken.IsCancellationRequested)
        {
            _melvimexLogReporter.LogMessage($"Draft validation timed out after {Resources.DraftValidateApiTimeout.TotalSeconds} seconds", ELogLevel.Error);
            return false;
        }

        if (response.HasOKContent() && !cancelToken.IsCancellationRequested)
        {
            IsValidated = true;
            IsValidatedAsCorrectMessageContent = response.ContentOK.ValidDraft;

            // Here the violations are stored before the body is read and logged, the reverse of
            // the new-conversation path.
            SetViolations(response.ContentOK.Violations.ToList());
            LogBackendBRAnalytics();

            var contentOkString = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {contentOkString}");
            return true;
        }
        else if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
        {
            if (response.ContentAccepted?.Violations?.Count > 0)
            {
                IsValidated = true;
                IsValidatedAsCorrectMessageContent = response.ContentAccepted.ValidDraft;

                SetViolations(response.ContentAccepted.Violations.ToList());
                LogBackendBRAnalytics();
            }

            var contentAcceptedString = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {contentAcceptedString}");

            return false;
        }
        else
        {
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            SetViolations(null);

            try
            {
                var contentString = response.RawContent.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {contentString}");
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, ELogLevel.Error, account: _message?.Account);
            }

            return true;
        }
    }
}
