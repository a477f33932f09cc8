/*
 * Tracks whether a message's outgoing draft has been checked by the server, and which violations
 * came back. Revalidation entry points cancel any running check and queue StartValidation on a
 * cancelable background task. StartValidation may first wait for a delay. ValidateImpl then takes
 * a lock and runs ValidateConversation through a retry policy, and ValidateConversation picks the
 * new-conversation or the reply endpoint. Each response updates IsValidated,
 * IsValidatedAsCorrectMessageContent and ValidationError, and passes violations to SetViolations.
 * SetViolations keeps the prior list so LogBackendBRAnalytics can log which server rules started
 * or stopped triggering.
 */
using System;

using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Accounts;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Extensions.Analytics;
using Melvimex.Http;
using Melvimex.Internal.Analytics.Creator;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.OfficePlugin.Legacy;
using static Melvimex.Common.Model.EPropertyChanged;
using static Melvimex.Common.Resources;
using static Melvimex.Common.Types.ELogLevel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common;
using Melvimex.Conversations;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Messages;
using Melvimex.Rules;
using EViolationChangeType = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged.EViolationChangeType;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models {
    /// <summary>
    /// Melvimex Message validation
    /// </summary>
    [System.Obsolete("Use MelvimexDraftMessageValidator instead.")]
    public class MelvimexMessageValidation : MelvimexBase, IMelvimexMessageValidation {
        /// <summary>
        /// The message being validated; its MonitoringEnabled, Account and Conversation are read
        /// again on every validation run.
        /// </summary>
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Held by ValidateImpl for a whole request, so a cancelled run that is still finishing and
        /// a newly started run never send requests at the same time.
        /// </summary>
        private readonly object _validateLock;
        /// <summary>
        /// Runs StartValidation in the background; each new start is preceded by CancelValidation,
        /// and Close waits on it briefly.
        /// </summary>
        private readonly CancelableTask _validationTask;
        /// <summary>
        /// Wait applied by StartValidation before a request when waitBeforeValidation is true; set
        /// from a resource constant by the constructor and EnableDelayBeforeNextValidation.
        /// </summary>
        private TimeSpan _delayTillNextValidation;
        private bool _isValidatedAsCorrectMessageContent;
        private bool _isValidated;

        /// <summary>
        /// Always an empty list; this class never fills it.
        /// </summary>
        public IReadOnlyList<Violation> HumanErrorDetectionResults => new List<Violation>().AsReadOnly();

        /// <summary>
        /// Reads true only while IsValidated is also true, so an invalidated envelope never reports
        /// correct content.
        /// </summary>
        public bool IsValidatedAsCorrectMessageContent {
            get => _isValidated && _isValidatedAsCorrectMessageContent;
            // Raises ValidatedMessageContent only on a real change, so repeated identical results
            // cause no notifications.
            private set {
                if (_isValidatedAsCorrectMessageContent != value) {
                    _isValidatedAsCorrectMessageContent = value;
                    OnPropertyChanged(ValidatedMessageContent);
                }
            }
        }

        /// <summary>
        /// Raises no change event of its own; listeners learn of it through the content flag.
        /// </summary>
        public bool IsValidated {
            get => _isValidated;
            set {
                if (value != _isValidated) {
                    _isValidated = value;
                }
                
                // Setting false also clears the content flag; setting true leaves it untouched, so
                // callers set the content flag separately.
                if (!_isValidated) {
                    IsValidatedAsCorrectMessageContent = false;
                }
            }
        }
        
        public bool NoValidation { get; private set; }

        /// <summary>
        /// Builds a new filtered list on every read: only Securitycompliance violations, and only
        /// when IsHighlyConfidentialMessage equals false; otherwise it returns an empty list.
        /// </summary>
        public IReadOnlyList<Violation> SecurityComplianceResults {
            get {
                if (_violations != null && _message.IsHighlyConfidentialMessage == false) {
                    return _violations.Where(v => v.ViolationCategory switch {
                        EViolationCategory.Securitycompliance => true,
                        _ => false
                    }).ToList().AsReadOnly();
                }
                return new List<Violation>().AsReadOnly();
            }
        }

        /// <summary>
        /// Wraps the live list, which grows as each run appends the violations that disappeared
        /// since the previous run.
        /// </summary>
        public IReadOnlyList<Violation> UntriggeredValidationResults => _untriggeredValidationResults.AsReadOnly();

        public bool ValidatedLastBody { get; set; }

        /// <summary>
        /// Set true on every failure path and reset to false just before each request is sent.
        /// </summary>
        public bool ValidationError { get; private set; }

        private readonly List<Violation> _untriggeredValidationResults = new();

        /// <summary>
        /// Starts with the delay enabled, so the first envelope validation waits before calling the
        /// server.
        /// </summary>
        public MelvimexMessageValidation(IMelvimexMessageOutlookEmail message) {
            _validationTask = new CancelableTask();
            _validateLock = new object();

            _message = message;

            EnableDelayBeforeNextValidation();
        }

        /// <summary>
        /// Cancels validation
        /// </summary>
        public void CancelValidation() {
            // Cancel failures are logged rather than thrown, so the revalidation callers still go
            // on to start a new run.
            try {
                _validationTask.Cancel();
            } catch (Exception ex) {
                _melvimexLogReporter.LogError($"Cancelling validation failed: {ex.Message}", ex, Error, _message?.Account);
            }
        }

        /// <summary>
        /// Clear security compliance results
        /// </summary>
        public void Clear() {
            // Captured before invalidating. With an empty or null list, SetViolations(null) would
            // take its no-change branch anyway, so the call is skipped.
            var hadViolations = _violations?.Count > 0;

            InvalidateEnvelope();

            if (hadViolations) {
                SetViolations(null);
            }
        }

        /// <summary>
        /// Invalidates current envelope
        /// </summary>
        public void InvalidateEnvelope() {
            // Clears both IsValidated and the content flag through the IsValidated setter.
            IsValidated = false;
            _melvimexLogReporter.LogMessage($"Message with id {_message.MelvimexMessageId} is invalidated", ELogLevel.Info);
        }

        /// <summary>
        /// The base close runs first; then outstanding validation tasks get up to two seconds to
        /// finish.
        /// </summary>
        public override async Task Close() {
            await base.Close();
            _validationTask.WaitForOldTasks(TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Cancels previous validation and starts a new one
        /// </summary>
        public void RevalidateEnvelope() {
            // Order matters: cancel the old run, mark the envelope unvalidated so readers stop
            // trusting stale results, then queue a new run. If monitoring is off, no run is queued
            // and the envelope stays unvalidated.
            try {
                CancelValidation();
                InvalidateEnvelope();
                ValidateEnvelope();
            } catch (TaskCanceledException ex) {
                _melvimexLogReporter.LogException(ex, Info, _message?.Account);
            } catch (Exception ex) {
                _melvimexLogReporter.LogError($"Starting validation failed: {ex.Message}", ex, Error, _message?.Account);
            }
        }

        /// <summary>
        /// Adds an delay before the next validate
        /// </summary>
        public void EnableDelayBeforeNextValidation() {
            // Only StartValidation's delayed path reads this value.
            _delayTillNextValidation = Common.Resources.MinTimeBeforeNextValidationInSeconds;
        }

        /// <summary>
        /// Won't validate the message
        /// </summary>
        /// <returns>The original value of NoValidation. When the object is disposed it will set the original value back</returns>
        public DisposableAction<bool> NoValidating() {
            // The prior value is captured so nested uses unwind correctly: an inner dispose
            // restores true, and the outer dispose restores the original value.
            var prev = NoValidation;
            NoValidation = true;

            return new DisposableAction<bool>(prev, (mode) => {
                NoValidation = mode;
            });
        }

        /// <summary>
        /// Validate the envelope if the envelope is not already validated.
        /// </summary>
        public void ValidateEnvelopeIfNotValidated() {
            // Unlike RevalidateEnvelope, this does not invalidate first, since IsValidated is
            // already false when it gets past this check.
            if (IsValidated) return;

            try {
                CancelValidation();
                ValidateEnvelope();
            } catch (TaskCanceledException ex) {
                _melvimexLogReporter.LogException(ex, Info, _message?.Account);
            } catch (Exception ex) {
                _melvimexLogReporter.LogError($"Starting validation failed: {ex.Message}", ex, Error, _message?.Account);
            }
        }
        
        /// <summary>
        /// Re-validate current envelope async
        /// </summary>
        /// <param name="token">Re-validate cancellation token</param>
        public async Task RevalidateEnvelopeAsync(CancellationToken token) {
            // The running validation is cancelled even when monitoring is off and no new run
            // follows.
            CancelValidation();

            // If monitoring is disabled, regardless of the value of Always compliant;
            // we've disabled both the monitoring and Melvimex, so we don't have to
            // do anything here. Simply exit validation.
            if (!_message.MonitoringEnabled) {
                return;
            }
            
            // Passes false, so this path skips the delay. The caller's token governs the start,
            // and the awaited task completes when the run ends.
            await _validationTask.StartNew((cancelToken) => StartValidation(cancelToken, false), token);
        }
        
        /// <summary>
        /// Logs only after a successful run when both the current and previous lists are non-empty.
        /// For example, previous rules {A,B} and current rules {B,C} log C as TRIGGERED and A as
        /// UNTRIGGERED. When there was no previous list, nothing is logged.
        /// </summary>
        private void LogBackendBRAnalytics() {
           
           if (!ValidationError) {
               if (_violations?.Count > 0) {
                   if (_previousViolations?.Count > 0) {
                         // Rules are matched by BusinessRuleId for logging.
                         _violations.Where(v =>
                             !_previousViolations.Select(pvr => pvr.BusinessRuleId).Contains(v.BusinessRuleId)).Map(v  => {
                             LogBusinessRuleTrigger(v, EViolationChangeType.TRIGGERED);
                         });
                         _previousViolations.Where(v =>
                             !_violations.Select(pvr => pvr.BusinessRuleId).Contains(v.BusinessRuleId)).Map(v => {
                             LogBusinessRuleTrigger(v, EViolationChangeType.UNTRIGGERED);
                         });

                         // Here violations are matched by Id instead, and the disappeared ones are
                         // appended to the untriggered list.
                         _untriggeredValidationResults.AddRange(_previousViolations.Where(prev => !_violations.Any(cur => cur.Id == prev.Id)).ToList());

                   }
               }
           }

        }

        /// <summary>
        /// Builds a SERVER-type rule change event with delegation, draft and instance context. If
        /// no IAnalyticsLogger is registered, the null-conditional call logs nothing.
        /// </summary>
        private void LogBusinessRuleTrigger(Violation violation, EViolationChangeType changeType) {
            var ev = EventCreator.CreateBusinessRuleViolationChangedEvent(violation.ShowStopper, violation.BusinessRuleId, BusinessRuleViolationChanged.EBusinessRuleType.SERVER, violation.ViolationLevel, changeType, violation.ViolationType);
            var ctx = new ContextBusinessRuleViolationChanged {
                BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(_message.Validations.ActionList),
                DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(_message.Account),
                ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(_message, false),
                ZofpInstanceContextClient = Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
            };
            MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEventInQueue(ev, ev.GetSchema(), ctx, _message?.Account?.AccountId);
        }

        /// <summary>
        /// Starts validation and waits for a time if needed
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <param name="waitBeforeValidation">Indicates that delay is needed before validation</param>
        private void StartValidation(CancellationToken token, bool waitBeforeValidation = true) {
            // This method blocks on the delay and on the request, so a synchronization context
            // here is only logged, not rejected.
            if (SynchronizationContext.Current != null) {
                _melvimexLogReporter.LogMessage("Expected this to be synchronization context-free", ELogLevel.Info);
            }

            try {
                // If monitoring is disabled, regardless of the value of Always compliant;
                // we've disabled both the monitoring and Melvimex, so we don't have to
                // do anything here. Simply exit validation.
                if (!_message.MonitoringEnabled) {
                    return;
                }

                // Task.Delay honours the token, so cancelling during the wait throws into the
                // catch below before any request is made.
                if (waitBeforeValidation && _delayTillNextValidation.TotalMilliseconds > 0) {
                    Task.Delay(_delayTillNextValidation, token).Wait();
                }

                ValidateImpl(token);
            } catch (Exception ex) {
                // Exceptions caused by cancellation are swallowed silently; only other failures
                // are logged.
                if (!token.IsCancellationRequested) {
                    _melvimexLogReporter.LogError($"Starting validation failed: {ex.Message}", ex, Error, _message?.Account);
                }
            }
        }

        /// <summary>
        /// Validates conversation
        /// </summary>
        private async Task<bool> ValidateConversation(CancellationToken cancelToken) {
            // Only validate a message if it is intended to be sent via Melvimex (from a user perspective).
            // This means, only monitor the message when MonitoringEnabled is true.
            if (!_message.MonitoringEnabled || _message.IsHighlyConfidentialMessage) {
                // Monitoring was off or the message is highly confidential. Monitoring and sending
                // via Melvimex are reset from the highly confidential domain rules, and no server
                // check is made.
                _message.SetMonitoring(MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldEnableMonitoring(_message),
                    MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldAutoEnableSendingViaMelvimex(_message));
                // Monitoring is reset from the highly confidential domain rules. No server call is
                // made, and IsValidated is left as it was.
                return true; // Consider this part of the message as 'valid'
            }

            // Comparing with false means a null account skips auto sign-in here; the null is
            // handled later by the endpoint methods.
            if (_message.Account?.IsLoggedIn == false) {
                await MelvimexCore.Get<IAutoSignInManager>().TryAutoSignIn(_message.Account, true);
            }

            // A reply goes to the conversation-scoped endpoint; anything else is validated as a
            // new conversation draft.
            if (_message.Conversation.IsReply) {
                return await ValidateNewReplyMessage(cancelToken);
            } else {
                return await ValidateNewConversation(cancelToken);
            }
        }

        /// <summary>
        /// Start the validation if needed.
        /// </summary>
        private void ValidateEnvelope() {
            if (_message.MonitoringEnabled) {
                // Uses the default waitBeforeValidation of true, so envelope validations started
                // here wait the configured delay first.
                _ = _validationTask.StartNew((token) => StartValidation(token));
            }
        }
        
        private void ValidateImpl(CancellationToken cancelToken) {
            if (SynchronizationContext.Current != null) {
                _melvimexLogReporter.LogMessage("Expected this to be synchronization context-free", ELogLevel.Info);
            }
            // The async validation is blocked on with GetResult because await is not allowed
            // inside a lock. Each retry attempt reruns ValidateConversation under the same lock.
            lock (_validateLock) {
                cancelToken.ThrowIfCancellationRequested();

                // The policy receives each attempt's bool; the endpoint methods return false only
                // on a timeout or an Accepted response.
                MelvimexCore.Get<IRetryManager>().GetPolicyForResultHandling<bool>(isLinear: false)
                    .Execute(() => ValidateConversation(cancelToken).GetAwaiter().GetResult());
            }
        }

        /// <summary>
        /// Returns true on success, on handled failure and on cancellation, and false on a timeout
        /// or an Accepted response.
        /// </summary>
        private async Task<bool> ValidateNewConversation(CancellationToken cancelToken) {
            // On cancellation, state is left untouched so a newer run can set it.
            if (cancelToken.IsCancellationRequested) {
                _melvimexLogReporter.LogMessage("Validation of new conversation cancellation was requested.", ELogLevel.Info);
                return true;
            }

            if (!_message.MonitoringEnabled) {
                _melvimexLogReporter.LogMessage("Canceling validation of new conversation since monitoring is not enabled.", ELogLevel.Info);
                return true;
            }

            // With no account there is nothing to send, so the envelope is marked validated but
            // incorrect, with an error.
            if (_message.Account == null) {
                _melvimexLogReporter.LogMessage($"The account for the message with id {_message.MelvimexMessageId} is null.", Error);
                IsValidated = true;
                IsValidatedAsCorrectMessageContent = false;
                ValidationError = true;
                return true;
            }
            
            ValidationError = false;
            // A draft built from the conversation is the payload sent to the drafts validation
            // endpoint.
            var draft = _message.Conversation.CreateDraft(true);
            var validateTask = MelvimexCore.Get<IApiService>().Request(x => x.Drafts.Validation.Put(new Communication.Api.Resources.Drafts.Validation.PutRequestParameter {
                Draft = draft
            }, cancelToken), _message.Account);

            Communication.Api.Resources.Drafts.Validation.PutResponse response;
            try {
                // Any thrown failure, including timeout exceptions, marks the envelope validated
                // but incorrect and reports success to the retry policy.
                response = await validateTask.WithTimeout(DraftValidateApiTimeout);
            } catch (Exception e) {
                _melvimexLogReporter.LogMessage($"Validation failed => IsCancellationRequested: {cancelToken.IsCancellationRequested}", ELogLevel.Info);
                _melvimexLogReporter.LogError($"Validation failed: {e.Message}", e, Error, _message?.Account);
                IsValidated = true;
                IsValidatedAsCorrectMessageContent = false;
                ValidationError = true;
                return true;
            }

            // The validation did timeout externally, but not by the cancelToken.
            if (validateTask.IsCanceled && !cancelToken.IsCancellationRequested) {
                _melvimexLogReporter.LogMessage(
                    $"Draft validation timed out after {DraftValidateApiTimeout.TotalSeconds.ToString()} seconds.",
                    Warning);
                return false;
            }

            // Successful call (expected).
            if (response.HasOKContent() && !cancelToken.IsCancellationRequested) {
                IsValidatedAsCorrectMessageContent = response.ContentOK.ValidDraft;
                IsValidated = true;
                var rawContent = response.RawContent.ReadAsStringAsync().ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {rawContent}", ELogLevel.Info);
                // SetViolations must run first, because it moves the old list into
                // _previousViolations, which the analytics diff reads.
                SetViolations(response.ContentOK.Violations.ToList());
                LogBackendBRAnalytics();
                return true;
            }
            
            // Accepted or failed
            else if (response.StatusCode == HttpStatusCode.Accepted) {
                
                // Accepted responses update violations only when some are present. IsValidated is
                // not set here, and false is returned.
                if (response.ContentAccepted?.Violations?.Count > 0) {
                    IsValidatedAsCorrectMessageContent = response.ContentAccepted.ValidDraft;
                    SetViolations(response.ContentAccepted.Violations.ToList());
                    LogBackendBRAnalytics();
                }
                
                // Validation did not return successfully. 
                var rawContent = response.RawContent.ReadAsStringAsync().ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {rawContent}", ELogLevel.Info);
                return false;
            }

            // Validation failed
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            SetViolations(null);

            // Reading the body is guarded so a failed read cannot change the result already
            // decided.
            try {
                var rawJsonContent = response.RawContent.ReadAsStringAsync().ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {rawJsonContent}", ELogLevel.Info);
            } catch (Exception e) {
                _melvimexLogReporter.LogException(e, Error, _message?.Account);
            }
            
            return true;
        }

       
        /// <summary>
        /// The list from the previous SetViolations call; LogBackendBRAnalytics compares it against
        /// the current list.
        /// </summary>
        private List<Violation> _previousViolations;
        private List<Violation> _violations;

        /// <summary>
        /// Treats the lists as unchanged when both are empty, or when every Id in each appears in
        /// the other. For example, old Ids {1,2} and new Ids {2,1} keep the old objects, set
        /// IsValidated and raise no event. New Ids {1,3} replace the list and raise
        /// imSecurityComplianceResults.
        /// </summary>
        private void SetViolations(List<Violation> newViolations) {
            var bothNullOrEmpty = (newViolations == null || newViolations.Count == 0) && (_violations == null || _violations.Count == 0);
            var previousOverlapsWithNew = newViolations != null && _violations != null && newViolations.All(v => _violations.Any(_v => _v.Id == v.Id)) && _violations.All(_v => newViolations.Any(v => v.Id == _v.Id));
            
            if (bothNullOrEmpty || previousOverlapsWithNew) {
                // In this branch the previous and current lists become the same object, so a
                // following LogBackendBRAnalytics finds no differences.
                _previousViolations = _violations;
                IsValidated = true;
                _melvimexLogReporter.LogMessage($"Message with id {_message.MelvimexMessageId} is validated: No new violations found or violations do not overlap.", ELogLevel.Info);
                return;
            }
            
            if (newViolations == null) {
                _melvimexLogReporter.LogMessage($"Clearing violations", ELogLevel.Info);
                // Null becomes an empty list, so the violation lists stay non-null after a real
                // change.
                newViolations = new List<Violation>();
            } else {
                _melvimexLogReporter.LogMessage($"Setting {newViolations.Count} violations", ELogLevel.Info);
            }

            _previousViolations = _violations;

            _violations = newViolations;
            OnPropertyChanged(imSecurityComplianceResults); // Melvimex message (Envelope) has new violations
        }
        
        /// <summary>
        /// Mirrors ValidateNewConversation, but needs a server conversation id and full incoming
        /// access, and sends the incoming download grant.
        /// </summary>
        private async Task<bool> ValidateNewReplyMessage(CancellationToken cancelToken) {
            if (cancelToken.IsCancellationRequested) {
                _melvimexLogReporter.LogMessage("Validation of new reply cancellation was requested.", ELogLevel.Info);
                return true;
            }

            // Any missing requirement marks the reply validated but incorrect with an error,
            // without calling the server.
            if (_message.Account == null || _message.Conversation.OnServerID == null || !_message.Conversation.IsReply ||
                !_message.Conversation.IncomingFullAccess) {
                _melvimexLogReporter.LogMessage($"The reply message with id {_message.MelvimexMessageId} is not valid.", Error);
                IsValidated = true;
                IsValidatedAsCorrectMessageContent = false;
                ValidationError = true;
                return true;
            }

            ValidationError = false;
            var draft = _message.Conversation.CreateConversationDraft(true);
            
            // The conversation id comes from OnServerID, which the check above has already made
            // non-null.
            var validateTask = MelvimexCore.Get<IApiService>().Request(x => x.Conversations.ConversationByUuid.Draft.Validation.Put(this._message.Conversation.OnServerID!, new Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Validation.PutRequestParameter {
                Draft = draft,
                DownloadGrantToken = this._message.Conversation.IncomingDownloadGrant
            }, cancelToken), _message.Account);

            Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Validation.PutResponse response;
            try {
                // Failures are handled as in the new-conversation path, except no separate
                // cancellation state is logged.
                response = await validateTask.WithTimeout(DraftValidateApiTimeout);
            } catch (Exception e) {
                _melvimexLogReporter.LogError($"Validation failed: {e.Message}", e, Error, _message?.Account);
                IsValidated = true;
                IsValidatedAsCorrectMessageContent = false;
                ValidationError = true;
                return true;
            }

            // The validation did timeout externally, but not by the cancelToken.
            if (validateTask.IsCanceled && !cancelToken.IsCancellationRequested) {
                _melvimexLogReporter.LogMessage(
                    $"Draft validation timed out after {DraftValidateApiTimeout.TotalSeconds} seconds", Error);
                return false;
            }

            // Successful call (expected).
            if (response.HasOKContent() && !cancelToken.IsCancellationRequested) {
                IsValidatedAsCorrectMessageContent = response.ContentOK.ValidDraft;
                IsValidated = true;
                // Violations are set and diffed before the body is read for the log.
                SetViolations(response.ContentOK.Violations.ToList());
                LogBackendBRAnalytics();
                var rawContent = response.RawContent.ReadAsStringAsync().ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {rawContent}", ELogLevel.Info);
                return true;
            }
            
            // Accepted or failed
            else if (response.StatusCode == HttpStatusCode.Accepted) {

                // As for new conversations, only an Accepted response carrying violations updates
                // state, and false is returned.
                if (response.ContentAccepted?.Violations?.Count > 0) {
                    IsValidatedAsCorrectMessageContent = response.ContentAccepted.ValidDraft;
                    SetViolations(response.ContentAccepted.Violations.ToList());
                    LogBackendBRAnalytics();
                }
            
                // Validation did not return successfully. 
                var rawContent = response.RawContent.ReadAsStringAsync().ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {rawContent}", ELogLevel.Info);
                return false;
            }

            // Validation failed
            IsValidatedAsCorrectMessageContent = false;
            ValidationError = true;
            SetViolations(null);

            try {
                var rawContent = response.RawContent.ReadAsStringAsync().ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult();
                _melvimexLogReporter.LogMessage($"Draft validation result: {response.StatusCode}. Content received: {rawContent}", ELogLevel.Info);
            } catch (Exception e) {
                _melvimexLogReporter.LogException(e, Error, _message?.Account);
            }

            // Handled failures return true, just as successful runs do.
            return true;
        }
        
    }
}
