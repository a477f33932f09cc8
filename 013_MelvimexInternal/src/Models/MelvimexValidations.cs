/*
 * Keeps the list of validation actions for one message in step with the message's state. The
 * constructor subscribes to the message's PropertyChanged, and Message_PropertyChanged sends each
 * kind of change to the Check methods. Each Check method either adds or refreshes an internal
 * action through AddInternalAction or marks it handled through UntriggerBusinessRuleIfTriggered,
 * and logs an analytics event either way. Server compliance results take the CheckValidations
 * path: PreProcessViolations merges and filters them, AddViolationByType picks a builder per
 * violation type, AddViolationAction and AddAction store the result, and server actions missing
 * from the newest results are marked indirectly handled. DoAction flags a user action in progress
 * so that result changes during it only set _checkViolation, and EndAction then runs the postponed
 * check. All reads and writes go through Actions, which hands out a fresh empty dictionary instead
 * of the stored one while the message is highly confidential.
 */
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Conversations;
using Melvimex.Core.Analytics.Creator;
using Melvimex.Extensions.Analytics;
using Melvimex.Preferences;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Analytics.Creator;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Extensions.Logging;
using Melvimex.Recipients;
using Melvimex.Validation;
using Melvimex.Common.Model;
using ContextCreator = Melvimex.Internal.Analytics.Creator.ContextCreator;
using CoreContextCreator = Melvimex.Core.Analytics.Creator.ContextCreator;
using EventCreator = Melvimex.Internal.Analytics.Creator.EventCreator;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// ApplyPreferences and FillPreferences are explicit interface implementations, so they can
    /// only be called through an IMelvimexBusinessRulesValidations reference.
    /// </summary>
    public class MelvimexValidations : MelvimexBase, IMelvimexValidations, IMelvimexBusinessRulesValidations
    {
        /// <summary>
        /// The single message that every check reads and most action callbacks change; its
        /// PropertyChanged event is the main trigger for rechecks.
        /// </summary>
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Backing store behind Actions, keyed by action id. An id is a business rule id,
        /// optionally followed by "+" and a suffix from AddExtraId. Each stored action is
        /// subscribed to Action_PropertyChanged when it is first added.
        /// </summary>
        private readonly IDictionary<string, IMelvimexValidationAction> _actions;
        /// <summary>
        /// Ids that AddViolationAction ignores right after storing them, but only when the stored
        /// action reports CanIgnore. The check repeats each time the violation is added again.
        /// </summary>
        private readonly HashSet<string> _ignoredIds;
        /// <summary>
        /// Set when CheckValidations is called inside a DoAction scope and therefore skipped.
        /// EndAction reads it to run the postponed check, and a CheckValidations run that completes
        /// without throwing clears it.
        /// </summary>
        private bool _checkViolation;
        /// <summary>
        /// True between DoAction and EndAction. Declared volatile so that every read sees the
        /// latest write even when the message raises its change events from another thread.
        /// </summary>
        private volatile bool _inAction;
        /// <summary>
        /// Count of violation ids produced by the previous CheckValidations run. A run with no ids
        /// still raises Actions once when this count is above zero, so listeners learn that the
        /// server actions went away. The count then drops to zero, so later empty runs raise
        /// nothing.
        /// </summary>
        private int _previouslyCheckedValidationCount;

        /// <summary>
        /// Builds a new list on each read, so a caller holding it does not see later additions,
        /// although the list holds the live action objects. The list is empty while the message is
        /// highly confidential.
        /// </summary>
        public IReadOnlyList<IMelvimexValidationAction> ActionList =>
            Actions.Values.ToList().AsReadOnly();

        /// <summary>
        /// Apart from the constructor, the class reaches its actions only through this property.
        /// While the message is highly confidential, each read returns a new empty dictionary.
        /// Lookups then fail, additions are lost and Clear removes nothing from the stored actions,
        /// which come back unchanged once the flag is off.
        /// </summary>
        public IDictionary<string, IMelvimexValidationAction> Actions
        {
            get
            {
                if (_message.IsHighlyConfidentialMessage)
                {
                    return new Dictionary<string, IMelvimexValidationAction>();
                }
                else
                {
                    return _actions;
                }
            }
        }

        /// <summary>
        /// Valid only when the message content was validated as correct and no unhandled action
        /// requires user interaction. An unhandled action that needs no interaction does not make
        /// the message invalid.
        /// </summary>
        public bool IsValid =>
            _message.Validation.IsValidatedAsCorrectMessageContent
            && UserInteractionRequired == false;

        /// <summary>
        /// Scans all actions on each read. While the message is highly confidential Actions is
        /// empty, so this is false and IsValid then depends on the content check alone.
        /// </summary>
        public bool UserInteractionRequired =>
            Actions.Values.Any(a => a.Handled == false && a.HandlingRequiresUserInteraction);

        //
        // Constructor:
        //

        public MelvimexValidations(IMelvimexMessageOutlookEmail message)
        {
            _actions = new Dictionary<string, IMelvimexValidationAction>();
            _ignoredIds = new HashSet<string>();
            _inAction = false;
            _checkViolation = false;
            _message = message;

            // From here on, property changes on the message drive the Check methods through
            // Message_PropertyChanged. Until the first change arrives, the action list stays
            // empty.
            _message.PropertyChanged += Message_PropertyChanged;
        }

        //
        // Methodes:
        //
        public void Clear()
        {
            // With an empty dictionary the comparison is false and nothing happens, not even the
            // Actions event. Handlers are detached before the clear so that removed actions no
            // longer forward their Handled changes.
            if (Actions?.Count > 0)
            {
                Actions.Map(a => a.Value.PropertyChanged -= Action_PropertyChanged);
                Actions.Clear();
                // One Actions event is raised for the whole clear, not one per removed action.
                OnPropertyChanged(EPropertyChanged.Actions);
            }
        }

        /// <summary>
        /// Entering Actions, prevent CheckValidations when SecurityComplianceResults is changed from outside
        /// </summary>
        public System.IDisposable DoAction()
        {
            // Set before the disposable is returned, so an imSecurityComplianceResults change
            // raised during the user's action only marks the check as pending. EndAction, handed
            // to the returned object, clears the flag and runs the pending check.
            _inAction = true;
            return new DisposableAction<bool>(true, EndAction);
        }

        /// <summary>
        /// Rebuilds the action list from saved preferences. Only the fields copied below travel
        /// through preferences, and callbacks and tooltips are not among them. A restored action
        /// therefore has only what the MelvimexValidationAction constructor and these fields give
        /// it, until a check adds the same id again.
        /// </summary>
        void IMelvimexBusinessRulesValidations.ApplyPreferences(MelvimexValidationPreferences preferences)
        {
            // Clears the dictionary directly and raises no event itself; each AddAction below
            // raises Actions once for every newly stored id.
            Actions.Clear();

            // Entries are added in preference order. A later entry whose Id was already added goes
            // through the Replace path of AddAction instead of creating a second action.
            preferences.Actions.Map(a =>
            {
                AddAction(new MelvimexValidationAction(_message)
                {
                    ActionType = a.ActionType,
                    Blocking = a.Blocking,
                    Details = a.Details,
                    Handled = a.Handled,
                    HandledMode = a.HandledMode,
                    Id = a.Id,
                    Internal = a.Internal,
                    LabelAccept = a.LabelAccept,
                    LabelIgnore = a.LabelIgnore,
                    LabelResolve = a.LabelResolve,
                    LearnMore = a.LearnMore,
                    Name = a.Name,
                    IsServerSideBusinessRule = a.IsServerSideBusinessRule
                });
            });
        }

        /// <summary>
        /// Overwrites preferences.Actions with a new list holding one entry per stored action. Id
        /// is taken from the dictionary key, which AddAction keeps equal to the action's Id. While
        /// the message is highly confidential the list is empty.
        /// </summary>
        void IMelvimexBusinessRulesValidations.FillPreferences(MelvimexValidationPreferences preferences)
        {
            preferences.Actions = Actions.Select(a => new MelvimexActionPreferences()
            {
                ActionType = a.Value.ActionType,
                Blocking = a.Value.Blocking,
                Details = a.Value.Details,
                Handled = a.Value.Handled,
                HandledMode = a.Value.HandledMode,
                Id = a.Key,
                Internal = a.Value.Internal,
                LabelAccept = a.Value.LabelAccept,
                LabelIgnore = a.Value.LabelIgnore,
                LabelResolve = a.Value.LabelResolve,
                LearnMore = a.Value.LearnMore,
                Name = a.Value.Name,
                IsServerSideBusinessRule = a.Value.IsServerSideBusinessRule
            }).ToList();
        }

        /// <summary>
        /// Subscribed on every action that AddAction stores. Forwarding Handled lets listeners of
        /// this object recompute IsValid and UserInteractionRequired when an action button is used.
        /// </summary>
        private void Action_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only forward the handled events of the action
            if (e.ChangedProperty == EPropertyChanged.Handled)
            {
                OnPropertyChanged(EPropertyChanged.Handled);
            }
        }

        /// <summary>
        /// Builds the access-rights action. A resolve button is always offered, but an ignore
        /// button only when the first recipient with invalid security has a password verification.
        /// Example: recipients A (valid), B (invalid, SMS only) and C (invalid, password) make B
        /// the first invalid one, so there is no ignore callback or label, although the ignore
        /// tooltip is still set. Both callbacks revalidate the envelope after logging, so new
        /// server results replace this violation.
        /// </summary>
        private string AddAccessRightsViolation(Violation violation)
        {
            // FirstOrDefault returns null when every recipient has valid security. The
            // null-conditional chain then compares null with true and gives false.
            var mustBeNotifiedAboutMissingAccessRight = _message.Recipients.Recipients.FirstOrDefault(r => r.ValidSecurity == false)?.Verifications.Any(x => x.VerificationType == EVerificationType.Password) == true;
            return AddViolationAction(
                violation,
                ignore: mustBeNotifiedAboutMissingAccessRight ? () =>
                {
                    // Unlike the test above, this applies DoNotUseAccessRight to every recipient
                    // with invalid security, then logs Dismissed.
                    _message.Recipients.Recipients.Where(r => r.ValidSecurity == false).Map(r => r.DoNotUseAccessRight());
                    LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
                    _message.Validation.RevalidateEnvelope();
                    return false;
                } : (System.Func<bool>)null,
                ignoreLabel: mustBeNotifiedAboutMissingAccessRight ? ResourceProvider.GetString("melvimexActionButtonMissingSecurityIgnore_Text") : null,
                ignoreTooltip: ResourceProvider.GetString("melvimexActionToolTipMissingSecurityIgnore_Text"),
                resolve: () =>
                {
                    // Resolved is logged once ShowCompleteSecurityRights returns, without looking
                    // at any outcome of it.
                    _melvimexUIController.ShowCompleteSecurityRights(_message);
                    LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                    _message.Validation.RevalidateEnvelope();
                    return false;
                },
                resolveLabel: ResourceProvider.GetString("melvimexActionButtonMissingSecurity_Text"),
                resolveTooltip: ResourceProvider.GetString("melvimexActionToolTipMissingSecurity_Text")
            );
        }

        /// <summary>
        /// Stores an action, or merges it into an existing action with the same Id, and returns the
        /// stored instance; callers must use that instance rather than the argument. Auto-resolve
        /// runs only when autoResolve is true and a follow-up callback is given. It runs before the
        /// action is stored, so for a new id the callback sees the dictionary without it. When the
        /// id exists, the stored action's Replace receives true when keepHandled is set or the
        /// stored HandledMode is AutoResolve.
        /// </summary>
        private IMelvimexValidationAction AddAction(IMelvimexValidationAction action, bool autoResolve = false, bool keepHandled = false, System.Action<bool, string> afterAutoResolve = null)
        {
            if (autoResolve && afterAutoResolve != null)
            {
                // AutoResolve's result and the action's id go to the callback, which
                // AddViolationAction uses to add the AutoResolve notice.
                afterAutoResolve(action.AutoResolve(), action.Id);
            }

            // Read once: while the message is highly confidential each read gives a new dictionary.
            var actions = Actions;
            if (actions.ContainsKey(action.Id))
            {
                // The stored instance stays in place and absorbs the new one, so its identity and
                // event subscription survive re-adding. No Actions event is raised on this path.
                actions[action.Id].Replace(action, keepHandled || actions[action.Id].HandledMode == HandledMode.AutoResolve);
            }
            else
            {
                actions[action.Id] = action;

                // Only newly stored instances subscribe here; an instance passed to Replace is not
                // subscribed.
                action.PropertyChanged += Action_PropertyChanged;

                OnPropertyChanged(EPropertyChanged.Actions);
            }
            // Looked up in the same local dictionary, so the lookup succeeds even when that
            // dictionary is the throwaway one handed out in the highly confidential state.
            return actions[action.Id];
        }

        /// <summary>
        /// Builds composite ids: ("rule", "a@x") gives "rule+a@x", ("rule", null) gives "rule", and
        /// an empty suffix gives "rule+".
        /// </summary>
        private string AddExtraId(string id, string idExtra)
        {
            return id + (idExtra == null ? "" : "+" + idExtra);
        }

        /// <summary>
        /// FilesToRecipients violations get exactly the same action as ToRecipients ones.
        /// </summary>
        private string AddFilesToRecipientsViolation(Violation violation)
        {
            return AddToRecipientsViolation(violation);
        }

        /// <summary>
        /// Builds the action for file violations. It returns null when the forgotten-attachments
        /// rule is suppressed. CheckValidations then marks any earlier action for that rule
        /// indirectly handled, because its id is missing from the new ids.
        /// </summary>
        private string AddFilesViolation(Violation violation)
        {
            if (violation.BusinessRuleId == EExternalActions.AttachmentsForgotten.GetDescription())
            {
                // Any secured file suppresses the rule, even when unsecured files are attached as
                // well.
                var securedFiles = _message.MessageFiles.Files.Count(f => f.Secured);
                // Message already has secured attachments, don't trigger the validation.
                if (securedFiles > 0)
                {
                    return null;
                }
            }

            // Maps server file ids to local file identifiers through OnServerID and drops ids with
            // no local file. Example: violation files [s1, s9], with only s1 on the message, give
            // one identifier, that of s1.
            var files = violation.Files
                .Select(f => _message.MessageFiles.Files.FirstOrDefault(x => x.OnServerID == f))
                .Where(f => f != null)
                .Select(f => f.Identifier).ToList();

            // remove stays null when no file matched. The action then offers no resolve or accept
            // callback, only its labels.
            System.Func<bool> remove = null;
            if (files.Count > 0)
            {
                remove = () =>
                {
                    // The callback logs Resolved before it removes the matched files.
                    LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                    files.Map(f => _message.MessageFiles.RemoveFiles(f, true));
                    return true;
                };
            }

            string customResolveActionIgnoreName = null;
            // Forcing Error and ShowStopper changes the violation object itself.
            // AddViolationAction later maps it to ActionType.Error, and IsBlocking sends it down
            // the blocking branch below.
            if (violation.BusinessRuleId == EExternalActions.NotReady.GetDescription())
            {
                //This way the action cannot be triggered -> it disables the button
                violation.ViolationLevel = EViolationLevel.Error;
                violation.ShowStopper = true;
                customResolveActionIgnoreName = null;
            }

            var fileNames = string.Join(", ", files.Select(f => f.Name));
            var resolveLabel = ResourceProvider.GetString("melvimexActionCustomFilesResolve_Text");
            // The tooltip is formatted with the joined names; when no file matched, its
            // placeholder is filled with an empty string.
            var resolveTooltip = string.Format(ResourceProvider.GetString("melvimexActionCustomFilesResolve_Tooltip"), fileNames);

            // Non-blocking file violations get an ignore plus a resolve that removes the files.
            // Blocking ones get no ignore, only an accept that removes the files. They clear only
            // through that removal or through a new server result without this rule.
            if (!IsBlocking(violation))
            {
                return AddViolationAction(
                    violation,
                    ignore: () => IgnoreAction(violation),
                    resolve: remove,
                    resolveLabel: resolveLabel,
                    resolveTooltip: resolveTooltip,
                    idExtra: customResolveActionIgnoreName);
            }

            return AddViolationAction(
                violation,
                accept: remove,
                acceptLabel: resolveLabel,
                acceptTooltip: resolveTooltip,
                idExtra: customResolveActionIgnoreName);
        }

        /// <summary>
        /// Generic actions get an ignore callback only when the violation is blocking. A
        /// non-blocking generic violation is stored with no callbacks and no labels.
        /// </summary>
        private string AddGenericViolation(Violation violation)
        {
            System.Func<bool> ignore = null;
            if (IsBlocking(violation))
            {
                ignore = () => IgnoreAction(violation);
            }
            return AddViolationAction(violation, ignore: ignore);
        }

        /// <summary>
        /// Builds and stores a client-side rule action. Marking it Internal keeps CheckValidations
        /// from marking it handled for a missing server id, except AutoResolve notices, which
        /// follow their parent. The id is the rule's description plus an optional parent suffix, so
        /// one rule can keep one action per parent, for example one per recipient in
        /// CheckAutoFilledRecipients. Each call sets ActionShouldBeIgnoredForAnalytics to false on
        /// the new instance and passes keepHandled, false by default, on to AddAction.
        /// </summary>
        private string AddInternalAction(EInternalActions actionId, ActionType actionType, string details, bool blocking,
                                                        System.Func<bool> accept = null, string acceptLabel = null, string acceptTooltip = null,
                                                        System.Func<bool> ignore = null, string ignoreLabel = null, string ignoreTooltip = null,
                                                        System.Func<bool> resolve = null, string resolveLabel = null, string resolveTooltip = null,
                                                            List<IMelvimexViolationBase> forItems = null, bool keepHandled = false, string parentActionId = null)
        {
            var action = AddAction(new MelvimexValidationAction(_message)
            {
                Id = AddExtraId(actionId.GetDescription(), parentActionId),
                Internal = true,
                Details = details ?? string.Empty,
                Blocking = blocking,
                ActionType = actionType,
                ActionIgnore = ignore,
                ActionAccept = accept,
                ActionResolve = resolve,
                LabelAccept = acceptLabel,
                LabelResolve = resolveLabel,
                LabelIgnore = ignoreLabel,
                TooltipAccept = acceptTooltip,
                TooltipIgnore = ignoreTooltip,
                TooltipResolve = resolveTooltip,
                ForItems = forItems ?? new List<IMelvimexViolationBase>(),
                IsServerSideBusinessRule = false,
                ActionShouldBeIgnoredForAnalytics = false,
                ParentActionId = parentActionId
            }, keepHandled: keepHandled);

            // The stored id is returned; when a parentActionId is given, it carries the "+"
            // suffix.
            return action.Id;
        }

        /// <summary>
        /// For sign messages nothing is stored and an empty id is returned. An earlier action for
        /// this rule is then missing from the new ids, so CheckValidations marks it indirectly
        /// handled.
        /// </summary>
        private string AddTrustedToRecipientsViolation(Violation violation)
        {
            //If this became a Melvimex sign message then no validation is needed
            if (IsMelvimexSignMessage())
                return string.Empty;

            // Sorting gives a stable order for the tooltip: ["b@x", "a@x"] becomes "a@x, b@x".
            var invalidRecipients = violation.Recipients.OrderBy(r => r).ToList();
            var remove = ResourceProvider.GetString("melvimexActionCustomInvalidRecipientsResolve_Text");
            var removeTooltip = ResourceProvider.GetString("melvimexDraftRecipientRemove_Tooltip");
            var invalidRecipientsString = string.Join(", ", invalidRecipients);
            // The remove callback is left out while secure sending is on or when the rule is
            // TooManyRecipients; its label and tooltip are still passed.
            var disableReplacementButton = _message.SendWithMelvimex || violation.BusinessRuleId == EExternalActions.TooManyRecipients.GetDescription();

            if (!IsBlocking(violation))
            {
                return AddViolationAction(
                    violation,
                    ignore: () => IgnoreAction(violation),
                    ignoreTooltip: violation.Description + " (" + invalidRecipientsString + ")",
                    resolve: disableReplacementButton ? (System.Func<bool>)null : () =>
                    {
                        // Each removal is waited for before the next one starts, which blocks the
                        // calling thread. Resolved is then logged as a plugin rule under the
                        // server rule's id.
                        invalidRecipients.Map(s => _message.Recipients.RemoveRecipientAsync(new EmailAddress(s)).Wait());
                        LogPluginBusinessRule(violation.BusinessRuleId, violation.ShowStopper, ActionType.Error,
                                        BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                        return true;
                    },
                    resolveLabel: remove,
                    resolveTooltip: removeTooltip
                    );
            }

            // The blocking variant passes only an accept label and a resolve tooltip, with no
            // callback of any kind.
            return AddViolationAction(
                violation,
                acceptLabel: remove,
                resolveTooltip: removeTooltip
                );
        }

        /// <summary>
        /// Builds the recipient action whose resolve turns on secure sending. The non-blocking
        /// resolve is passed as resolveIgnore, which AddViolationAction stores as the resolve
        /// callback and which also sets IgnoreOnceAcceptedOrResolved. The blocking variant carries
        /// labels but no callback.
        /// </summary>
        private string AddToRecipientsViolation(Violation violation)
        {
            var invalidRecipients = violation.Recipients.OrderBy(r => r).ToList();
            var invalidRecipientsString = string.Join(", ", invalidRecipients);
            var melvimexActivationLabel = ResourceProvider.GetString("melvimexResolveAction_Activate_Text");
            var melvimexActivationTooltip = ResourceProvider.GetString("melvimexResolveAction_Activate_Tooltip");

            // Same rule as for trusted recipients: there is no activation callback while secure
            // sending is already on or for TooManyRecipients.
            var disableReplacementButton = _message.SendWithMelvimex || violation.BusinessRuleId == EExternalActions.TooManyRecipients.GetDescription();
            if (!IsBlocking(violation))
            {
                return AddViolationAction(
                    violation,
                    ignore: () => IgnoreAction(violation),
                    ignoreTooltip: violation.Description + " (" + invalidRecipientsString + ")",
                    resolveIgnore: disableReplacementButton ? (System.Func<bool>)null : () => EnableMelvimexAction(violation),
                    resolveLabel: melvimexActivationLabel,
                    resolveTooltip: melvimexActivationTooltip
                    );
            }

            return AddViolationAction(
                violation,
                acceptLabel: melvimexActivationLabel,
                acceptTooltip: melvimexActivationTooltip
                );
        }

        /// <summary>
        /// In DLP-only mode nothing changes and false is returned. MelvimexEnabledAutomatically is
        /// set before SendWithMelvimex because the imSendWithMelvimex branch reads it to decide
        /// whether to revalidate.
        /// </summary>
        private bool EnableMelvimexAction(Violation violation)
        {
            // A missing configuration value counts as not DLP-only.
            bool boolean = SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode == true;
            if (boolean)
            {
                return false;
            }
            _message.MelvimexEnabledAutomatically = _message.Account.Settings.EnableMelvimexOnBusinessRuleTrigger.Value;
            _message.SendWithMelvimex = true;
            LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);

            // The contact update blocks the calling thread until it finishes. If it fails, false
            // is returned, but SendWithMelvimex stays on and Resolved has already been logged.
            try
            {
                // Runs the update on the thread pool and blocks until it ends. GetResult rethrows
                // the failure directly, and the catch turns it into false.
                Task.Run(async () => await UpdateSecureEmailForRecipientsAsync(violation)).GetAwaiter().GetResult();
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts a contact-details update for every recipient whose contact has no verifications
        /// or is flagged NeedsUpdate, all at once. It completes when every update has finished.
        /// </summary>
        private async Task UpdateSecureEmailForRecipientsAsync(Violation violation)
        {
            //Handle recipients without verifications
            var without = _message.Recipients.Recipients.Where(r => r.Contact.Verifications == null || r.Contact.NeedsUpdate).ToList();
            // A missing account or contact book yields an already completed task for that
            // recipient. With no matching recipients, WhenAll completes at once.
            IEnumerable<Task> tasks = without.Select(r => _message.Account?.ContactBook?.UpdateSecureEmailContactDetailsAsync(r.Contact) ?? Task.CompletedTask);
            await Task.WhenAll(tasks);
        }
        /// <summary>
        /// Shared ignore callback of the server-rule builders: it logs Dismissed and returns true.
        /// </summary>
        private bool IgnoreAction(Violation violation)
        {
            LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
            return true;
        }

        /// <summary>
        /// Builds the unsecured-recipients action, whose resolve or accept turns on secure sending.
        /// The flag passed as autoResolve is true only for an UnsecuredRecipients violation below
        /// Error level, with the account setting on and the message not being sent. For example, a
        /// Warning with the setting on gives true, so AddAction runs AutoResolve and, on success,
        /// the AutoResolve notice is added. Secure sending already on, or turned off by hand, sets
        /// the flag to null, which AddAction treats like false.
        /// </summary>
        private string AddUnsecuredRecipientViolation(Violation violation)
        {
            bool? disableReplacementButton = violation.ViolationType == EViolationType.UnsecuredRecipients
                                                && _message.Account.Settings.EnableMelvimexOnBusinessRuleTrigger.Value
                                                && violation.ViolationLevel != EViolationLevel.Error
                                                && !_message.IsBeeingSent;

            if (_message.SendWithMelvimex || _message.SecureSendingTurnedOffManually)
            {
                disableReplacementButton = null;
            }

            var customDescription = violation.Description;
            var resolveLabel = ResourceProvider.GetString("melvimexActionCustomUnsecureResolve_Text");
            var resolveTooltip = ResourceProvider.GetString("melvimexActionCustomUnsecureResolve_Tooltip");

            // Non-blocking violations get ignore plus resolve, while blocking ones get only
            // accept; both paths call EnableMelvimexAction.
            if (!IsBlocking(violation))
            {
                return AddViolationAction(
                    violation,
                    ignore: () => IgnoreAction(violation),
                    resolve: () => EnableMelvimexAction(violation),
                    resolveLabel: resolveLabel,
                    resolveTooltip: resolveTooltip,
                    autoResolve: disableReplacementButton,
                    autoResolveText: customDescription
                    );
            }

            return AddViolationAction(
                violation,
                accept: () => EnableMelvimexAction(violation),
                acceptLabel: resolveLabel,
                acceptTooltip: resolveTooltip,
                autoResolve: disableReplacementButton,
                autoResolveText: customDescription
                );
        }

        /// <summary>
        /// Builds the BCC action. Its callback moves the recipients to BCC, logs Resolved and
        /// revalidates the envelope, so fresh results replace this violation.
        /// </summary>
        private string AddFailureToUseBCCViolation(Violation violation)
        {
            var resolveLabel = ResourceProvider.GetString("melvimexActionMoveToBCC_Text");
            var resolveTooltip = ResourceProvider.GetString("melvimexActionMoveToBCC_Tooltip");
            System.Func<bool> moveToBcc = () =>
            {
                _message.Recipients.MoveRecpientsToBCC();
                LogPluginBusinessRule(violation.BusinessRuleId, violation.ShowStopper, ActionType.Error,
                    BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                _message.Validation.RevalidateEnvelope();
                return true;
            };

            // Only non-blocking violations get an ignore button, with the description as its
            // tooltip; blocking ones keep just the move-to-BCC resolve.
            if (!IsBlocking(violation))
            {
                return AddViolationAction(
                    violation,
                    ignore: () => IgnoreAction(violation),
                    ignoreTooltip: violation.Description,
                    resolve: moveToBcc,
                    resolveLabel: resolveLabel,
                    resolveTooltip: resolveTooltip
                    );
            }

            return AddViolationAction(
                violation,
                resolve: moveToBcc,
                resolveLabel: resolveLabel,
                resolveTooltip: resolveTooltip
                );
        }

        /// <summary>
        /// Common builder for all server-rule actions. ForItems lists the message files whose
        /// server id is in the violation, followed by the recipients whose contact address Equals
        /// one of the violation's recipient strings. acceptIgnore and resolveIgnore take precedence
        /// over accept and resolve, and they set IgnoreOnceAcceptedOrResolved. The action is
        /// blocking exactly when the violation is a show-stopper, and its type comes from
        /// TranslateViolationLevel.
        /// </summary>
        private string AddViolationAction(Violation violation, System.Func<bool> accept = null,
                                                                string acceptLabel = null, string acceptTooltip = null,
                                                                System.Func<bool> ignore = null, string ignoreLabel = null, string ignoreTooltip = null,
                                                                System.Func<bool> acceptIgnore = null,
                                                                System.Func<bool> resolveIgnore = null,
                                                                System.Func<bool> resolve = null, string resolveLabel = null, string resolveTooltip = null,
                                                            string idExtra = null,
                                                            bool? autoResolve = null, string autoResolveText = null)
        {
            var forItems = _message.MessageFiles.Files.Where(f => violation.Files.Contains(f.OnServerID)).Cast<IMelvimexViolationBase>().
                            Concat(_message.Recipients.Recipients.Where(r => violation.Recipients.Any(c => r.Contact.EmailAddress.Equals(c)))).ToList();

            var action = AddAction(new MelvimexValidationAction(_message)
            {
                Id = AddExtraId(violation.BusinessRuleId, idExtra),
                Details = violation.Description,
                Blocking = IsBlocking(violation),
                ActionType = TranslateViolationLevel(violation.ViolationLevel),
                ActionIgnore = ignore,
                ActionAccept = acceptIgnore ?? accept,
                ActionResolve = resolveIgnore ?? resolve,
                LabelAccept = acceptLabel,
                LabelResolve = resolveLabel,
                LabelIgnore = ignoreLabel,
                TooltipAccept = acceptTooltip,
                TooltipIgnore = ignoreTooltip,
                TooltipResolve = resolveTooltip,
                ViolationType = violation.ViolationType,
                ForItems = forItems,
                IgnoreOnceAcceptedOrResolved = (acceptIgnore != null || resolveIgnore != null),
                IsServerSideBusinessRule = true
            }, autoResolve ?? false, afterAutoResolve: (autoResolveResult, id) =>
            {
                // Reached only when AddAction ran AutoResolve. A successful auto-resolve adds a
                // non-blocking AutoResolve notice whose text is autoResolveText and whose only
                // button is an ignore that runs ConfirmAutoResolve. The notice's id is the
                // AutoResolve description plus "+" and this action's id.
                if (autoResolveResult)
                {
                    AddInternalAction(EInternalActions.AutoResolve, ActionType.AutoResolve, autoResolveText, false, null, null, null, ConfirmAutoResolve,
                        ResourceProvider.GetString("melvimexActionCustomAutoResolveOk_Text"), null, null, null, null, null,
                        false, id);
                }

                // Built the same way AddInternalAction builds the notice's id, so the notice can
                // be found under it.
                var idAutoResolve = AddExtraId(EInternalActions.AutoResolve.GetDescription(), id);

                if (autoResolve == false && Actions.ContainsKey(idAutoResolve))
                {
                    Actions[idAutoResolve].IndirectHandled();
                }
            });

            // Ids in _ignoredIds are ignored again each time the violation is re-added, as long as
            // the stored action can be ignored.
            if (_ignoredIds.Contains(action.Id) && action.CanIgnore)
            {
                action.Ignore();
            }

            // CheckValidations collects these ids to tell which server actions are still reported.
            return action.Id;
        }

        /// <summary>
        /// Chooses the builder for each violation type. WithTransport and every type not listed
        /// fall back to the generic builder. The returned id goes into the id list of
        /// CheckValidations, as does the null or empty id a builder gives when it skips a
        /// violation.
        /// </summary>
        private string AddViolationByType(Violation violation)
        {
            switch (violation.ViolationType)
            {
                case EViolationType.Files:
                    {
                        return AddFilesViolation(violation);
                    }
                case EViolationType.FilesToRecipients:
                    {
                        return AddFilesToRecipientsViolation(violation);
                    }
                case EViolationType.TrustedRecipients:
                    {
                        return AddTrustedToRecipientsViolation(violation);
                    }
                case EViolationType.ToRecipients:
                    {
                        return AddToRecipientsViolation(violation);
                    }
                case EViolationType.UnsecuredRecipients:
                    {
                        return AddUnsecuredRecipientViolation(violation);
                    }
                case EViolationType.AccessRights:
                    {
                        return AddAccessRightsViolation(violation);
                    }
                case EViolationType.WithTransport:
                    {
                        return AddGenericViolation(violation);
                    }
                case EViolationType.BccRecipients:
                    {
                        return AddFailureToUseBCCViolation(violation);
                    }
                default:
                    {
                        return AddGenericViolation(violation);
                    }
            }
        }

        /// <summary>
        /// Keeps one information action per recipient whose phone was filled automatically and
        /// whose selected SMS verification still needs input. Each action is keyed by the rule id
        /// plus the recipient's canonical address, and actions are added only while secure sending
        /// is on. Afterwards, every action whose key starts with the rule id but was not produced
        /// in this pass is marked handled. Example: a pass with a@x and b@x yields two actions; if
        /// the next pass finds only a@x, the b@x action is marked handled, and with secure sending
        /// off both are.
        /// </summary>
        private void CheckAutoFilledRecipients()
        {
            var autoFilled = _message.Recipients.Recipients.Where(r => r.AutoFilledPhone &&
                                                                        r.SelectedVerification.VerificationType ==
                                                                        EVerificationType.Sms &&
                                                                        r.SelectedVerification.RequiresUserInput)
                                                            .ToList();

            var activeActions = new List<string>();

            if (autoFilled.Count > 0 && _message.SendWithMelvimex)
            {
                // Triggered is logged once per pass for the whole rule, before any per-recipient
                // action is added.
                LogPluginBusinessRule("GiveInformationOnAutoFilledRecipients", false, ActionType.Information,
                                        BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                autoFilled.ForEach(recipient =>
                {
                    var resolveButtonTooltip = ResourceProvider.GetString("melvimexActionCustomAutoPhoneRecipientResolve_Text");
                    var ignoreText = string.Format(ResourceProvider.GetString("melvimexActionCustomAutoPhoneRecipients_Text"),
                                                                                recipient.Contact.EmailAddress.Original, recipient.AccessPhoneNumber
                                                                            );

                    var id = AddInternalAction(
                                    EInternalActions.AutoFilledRecipient,
                                    ActionType.Information, ignoreText,
                                    false,

                                    ignore: () =>
                                    {
                                        LogPluginBusinessRule("GiveInformationOnAutoFilledRecipients", false, ActionType.Information,
                                                                BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
                                        return true;
                                    },
                                    resolve: () =>
                                    {
                                        _melvimexUIController.ShowCompleteSecurityRights(_message);
                                        // Clearing AutoFilledPhone drops this recipient from the
                                        // next pass, which then marks its action handled.
                                        recipient.AutoFilledPhone = false;
                                        LogPluginBusinessRule("GiveInformationOnAutoFilledRecipients", false, ActionType.Information,
                                                                BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                                        return true;
                                    },
                                    resolveLabel: resolveButtonTooltip,
                                    forItems: new List<IMelvimexViolationBase>() { recipient },
                                    keepHandled: false, parentActionId: recipient.Contact.EmailAddress.Canonical
                                );

                    activeActions.Add(id);
                });
            }

            var idStart = EInternalActions.AutoFilledRecipient.GetDescription();

            // StartsWith matches every recipient's action under this rule. ToList takes a snapshot
            // of the matches before they are marked handled.
            Actions.Where(a => a.Key.StartsWith(idStart) && !activeActions.Contains(a.Key))
                      .ToList().Map(a => RemoveByIdAsHandled(a.Key));
        }

        /// <summary>
        /// A deferred delivery time with secure sending on adds a blocking information action whose
        /// resolve turns secure sending off. In every other case, any unhandled action for the rule
        /// is marked handled and logged as Untriggered.
        /// </summary>
        private void CheckDeliveryTime()
        {
            var businessRuleId = EInternalActions.DeferredDeliveryTimeSet.GetDescription();
            if (_message.DeferredDeliveryTimeSet && _message.SendWithMelvimex)
            {
                LogPluginBusinessRule(businessRuleId, true, ActionType.Information,
                                BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                // The six positional nulls fill the accept and ignore callbacks, labels and
                // tooltips, which leaves resolve as the only button.
                AddInternalAction(
                    EInternalActions.DeferredDeliveryTimeSet, ActionType.Information,
                    ResourceProvider.GetString("melvimexDeferredDelivery_Title"),
                    true, null, null,
                    null, null,
                    null, null,
                    resolve: () =>
                    {
                        _message.SendWithMelvimex = false;
                        LogPluginBusinessRule(businessRuleId, true, ActionType.Information,
                                               BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                        return true;
                    },
                    resolveLabel: ResourceProvider.GetString("melvimexDeferredDelivery_Resolve"),
                    resolveTooltip: ResourceProvider.GetString("melvimexDeferredDelivery_ResolveTooltip"));
            }
            else
            {
                UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information,
                                                    BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
            }
        }

        /// <summary>
        /// Adds a non-blocking information notice without buttons when a forward is sent securely
        /// and any message of the incoming conversation is quoted with a non-BCC quote. If the
        /// incoming conversation's message list cannot be reached, it returns without untriggering,
        /// so an existing notice keeps its state.
        /// </summary>
        private void CheckForQuoteWhenForwarding()
        {
            var businessRuleId = EInternalActions.ForwardQuoteIncludedInForward.GetDescription();

            if (_message.Conversation?.IncomingMessage?.Conversation?.Messages == null)
                return;

            if (_message.Conversation.IsForwardAll || _message.Conversation.IsForwardSingle)
            {
                if (_message.SendWithMelvimex && _message.Conversation.IncomingMessage.Conversation.Messages.ToList()
                                                    .Any(IsQuotedWithVisibleRecipients))
                {
                    LogPluginBusinessRule(businessRuleId, false, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                    // After the details and the blocking flag, ten positional nulls fill every
                    // callback, label, tooltip and forItems, so the notice carries text only.
                    AddInternalAction(
                        EInternalActions.ForwardQuoteIncludedInForward, ActionType.Information,
                        ResourceProvider.GetString("melvimexForwardDoNotshowForwardQuoteValidation_Text"),
                        false, null, null, null,
                        null, null, null, null, null, null, null,
                        keepHandled: false);
                    return;
                }
            }
            UntriggerBusinessRuleIfTriggered(businessRuleId, false, ActionType.Information,
                                                   BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
        }

        /// <summary>
        /// Adds a blocking error when the message forwards a conversation but quotes no message
        /// ids, whether the list is null or empty. In every other case, any unhandled action for
        /// the rule is marked handled and logged as Untriggered.
        /// </summary>
        private void CheckForwardValidation()
        {
            var businessRuleId = EInternalActions.InvalidForwardEmail.GetDescription();

            if (_message.Conversation.IsForwardAll || _message.Conversation.IsForwardSingle)
            {
                if (_message.Conversation.QuotedMessageIds == null ||
                    _message.Conversation.QuotedMessageIds.Any() == false)
                {
                    LogPluginBusinessRule(businessRuleId, true, ActionType.Error,
                                                 BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                    AddInternalAction(
                        EInternalActions.InvalidForwardEmail, ActionType.Error,
                        ResourceProvider.GetString("melvimexForwardEmailIncorrectly_Text"),
                        true, null, null, null,
                        null, null, null, null, null, null, null,
                        keepHandled: false);
                    return;
                }
            }

            UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Error,
                                                 BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
        }

        /// <summary>
        /// While secure sending is on, adds a blocking information action listing recipients with
        /// invalid addresses. Its resolve logs Resolved and removes them one at a time, waiting for
        /// each. With secure sending off or no invalid addresses, the rule is untriggered.
        /// </summary>
        private void CheckInvalidRecipients()
        {
            var invalidEmailAddresses = _message.Recipients.Recipients.Where(r => !r.IsValidEmailAddress).ToList();
            var businessRuleId = EInternalActions.InvalidEmailAddress.GetDescription();

            if (_message.SendWithMelvimex && invalidEmailAddresses.Count > 0)
            {
                LogPluginBusinessRule(businessRuleId, true, ActionType.Information,
                                        BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                // The recipient list is captured at check time, so resolve removes exactly those
                // recipients, and forItems points at the same ones.
                AddInternalAction(
                    EInternalActions.InvalidEmailAddress, ActionType.Information,
                    string.Format(ResourceProvider.GetString("melvimexActionCustomInvalidRecipientsResolveRecipients_Text"),
                                    string.Join(", ", invalidEmailAddresses.Select(e => e.Contact.EmailAddress.Original))),
                    true, resolve: () =>
                    {
                        LogPluginBusinessRule(businessRuleId, true, ActionType.Information,
                                                 BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);

                        invalidEmailAddresses.Map(e => _message.Recipients.RemoveRecipientAsync(e).Wait());
                        return true;
                    },
                    resolveLabel: ResourceProvider.GetString("melvimexActionCustomInvalidRecipientsResolve_Text"),
                    keepHandled: false, forItems: invalidEmailAddresses.Cast<IMelvimexViolationBase>().ToList()
                );
            }
            else
            {
                UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information,
                                                     BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
            }
        }

        /// <summary>
        /// For sign messages, the TrustedDomains server action is hidden by marking it handled.
        /// Otherwise it is shown again, but only when it was handled by ignoring. No analytics
        /// event is logged either way.
        /// </summary>
        private void HandleTrustedDomainsRule()
        {
            var businessRuleId = EExternalActions.TrustedDomains.GetDescription();
            if (IsMelvimexSignMessage())
            {
                HideBusinessRule(businessRuleId);
                return;
            }
            ShowBusinessRule(businessRuleId);
        }

        /// <summary>
        /// A sign message needs a message id and at least one sign document from the provider,
        /// which is fetched from MelvimexCore on every call.
        /// </summary>
        private bool IsMelvimexSignMessage()
        {
            return _message.MelvimexMessageId != null &&
             MelvimexCore.Get<IMelvimexNestDocumentsProvider>().HasSignDocuments(_message.MelvimexMessageId.MessageId);
        }

        /// <summary>
        /// Runs only when the sign feature is switched on in system configuration; with it off, the
        /// method returns without touching the rule. Otherwise a BCC recipient on a sign message
        /// sent securely adds a blocking action of type Error, logged as Information, whose resolve
        /// removes those BCC recipients.
        /// </summary>
        private void CheckBccInMelvimexSign()
        {
            if (!MelvimexCore.Get<IOptions<SystemConfiguration>>().Value.EnableMelvimexSign) return;

            var bccEmailAddresses = _message.Recipients.Recipients.Where(r => r.RecipientType == RecipientType.BCC).ToList();
           
            var businessRuleId = EInternalActions.BccinSecureSignMessage.GetDescription();
            var isZivenSignMessage = IsMelvimexSignMessage();

            //should this rule be triggered
            if (!_message.SendWithMelvimex || !isZivenSignMessage || bccEmailAddresses.Count == 0)
            {
                UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
                return;
            }
            LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
            AddInternalAction(
               EInternalActions.BccinSecureSignMessage, ActionType.Error,
               string.Format(ResourceProvider.GetString("melvimexActionBCCInMelvimexSignMessage_Text"), string.Join(", ", bccEmailAddresses.Select(e => e.Contact.EmailAddress.Original))),
               true,
               resolve: () =>
               {
                   LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                   bccEmailAddresses.Map(e => _message.Recipients.RemoveRecipientAsync(e).Wait());
                   return true;
               },
               resolveLabel: ResourceProvider.GetString("melvimexActionBCCInMelvimexSignMessageResolve_Text"),
               forItems: bccEmailAddresses.Cast<IMelvimexViolationBase>().ToList());
        }

        /// <summary>
        /// Returns early for messages without a Melvimex id, which leaves any existing action
        /// unchanged.
        /// </summary>
        private void CheckMelvimexSignDocumentsPrepared()
        {
            if (_message.MelvimexMessageId == null) return;

            // The provider check runs on the thread pool while this thread blocks for its result,
            // before the send flag is looked at.
            var areSignDocumentsPrepared = Task.Run(() => MelvimexCore.Get<IMelvimexNestDocumentsProvider>().CheckAreSignDocumentsPrepared(_message.Account as IAccount, _message.MelvimexMessageId.MessageId)).GetAwaiter().GetResult();

            var businessRuleId = EInternalActions.SignDocumentsNotPrepared.GetDescription();

            // The rule is untriggered when secure sending is off or the documents are ready. Only
            // an unready sign message sent securely adds the blocking notice, which has no
            // buttons.
            if (!_message.SendWithMelvimex | areSignDocumentsPrepared)
            {
                UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
                return;
            }
            LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
            AddInternalAction(
               EInternalActions.SignDocumentsNotPrepared, ActionType.Information,
               string.Format(ResourceProvider.GetString("melvimexActionMelvimexSignDocumentsPrepared_Text")),
               true
            );
        }

        /// <summary>
        /// Adds a blocking error when a forward or reply is sent securely and has at least one BCC
        /// recipient; the texts pick reply or forward wording from IsReply. In every other case the
        /// rule is untriggered.
        /// </summary>
        private void CheckNoBCCWhenForwardingOrReplying()
        {
            var businessRuleId = EInternalActions.BCCWhenForwarding.GetDescription();
            if (_message.Conversation.IsForwardAll || _message.Conversation.IsForwardSingle || _message.Conversation.IsReply)
            {
                if (_message.SendWithMelvimex)
                {
                    if (_message.Recipients.Recipients.Any(r => r.RecipientType == RecipientType.BCC))
                    {
                        var isReply = _message.Conversation.IsReply;
                        LogPluginBusinessRule(businessRuleId, true, ActionType.Error,
                                                BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                        // Resolve starts an async removal for each BCC recipient through Map and
                        // does not wait for them, then logs Resolved and returns true. After this
                        // action is added, the RequirededRecipients action is marked handled too.
                        AddInternalAction(
                            EInternalActions.BCCWhenForwarding, ActionType.Error,
                            isReply ? ResourceProvider.GetString("melvimexBCCWhenReplying_Text")
                                    : ResourceProvider.GetString("melvimexBCCWhenForwarding_Text"),
                            true, resolve: () =>
                            {
                                //remove all recipients marked as BCC.
                                _message.Recipients.Recipients.Where(r => r.RecipientType == RecipientType.BCC)
                                                                .Map(async r => await _message.Recipients.RemoveRecipientAsync(r.Contact.EmailAddress));
                                LogPluginBusinessRule(businessRuleId, true, ActionType.Error, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                                return true;
                            },
                            resolveLabel: isReply ? ResourceProvider.GetString("melvimexActionBCCWhenReplying_Text")
                                                    : ResourceProvider.GetString("melvimexActionBCCWhenForwarding_Text"),
                            resolveTooltip: isReply ? ResourceProvider.GetString("melvimexActionBCCWhenReplying_Tooltip")
                                                    : ResourceProvider.GetString("melvimexActionBCCWhenForwarding_Tooltip"),
                            keepHandled: false);

                        //resolve 'Required recipients found'
                        RemoveByIdAsHandled(EInternalActions.RequirededRecipients.GetDescription());
                        return;
                    }
                }
            }
            UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Error,
                                                    BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
        }

        /// <summary>
        /// Compares the required recipient addresses with the canonical addresses on the message.
        /// Example: required {a, b}, present {a, c} and OnlyRequired set give required [b] and
        /// toMany [c]. The rule then triggers with recipient c as its item; resolve removes c and
        /// adds b, while ignore rebuilds the message into a quote. Without OnlyRequired, extra
        /// recipients never trigger the rule. The variables ignore and ignoreTooltip feed the
        /// resolve button, while resolveTooltip and resolveButtonTooltip feed the ignore button.
        /// </summary>
        private void CheckRecipients()
        {
            var required = _message.Recipients.RequiredRecipients.Except(_message.Recipients.Recipients.Select(r => r.Contact.EmailAddress.Canonical)).ToList();
            // toMany stays a lazy query, so each use of it, including the resolve callback, reads
            // the current recipients again. required is a list fixed at check time.
            var toMany = _message.Recipients.OnlyRequired ? _message.Recipients.Recipients.Select(r => r.Contact.EmailAddress.Canonical).Except(_message.Recipients.RequiredRecipients) : new List<string>();
            var businessRuleId = EInternalActions.RequirededRecipients.GetDescription();

            if (required.Count > 0 || toMany.Any())
            {
                var violations = _message.Recipients.Recipients.Where(r => toMany.Contains(r.Contact.EmailAddress.Canonical)).Cast<IMelvimexViolationBase>().ToList();
                var ignore = ResourceProvider.GetString("melvimexActionCustomReplyRecipientResolve_Text");
                var ignoreTooltip = ResourceProvider.GetString("melvimexActionCustomReplyRecipientResolve_Tooltip");
                var resolveTooltip = ResourceProvider.GetString("melvimexActionCustomReplyRecipientIgnore_Text");
                var resolveButtonTooltip = ResourceProvider.GetString("melvimexActionCustomReplyRecipientIgnore_Tooltip");

                LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                AddInternalAction(
                    EInternalActions.RequirededRecipients, ActionType.Information,
                    ResourceProvider.GetString("melvimexActionCustomReplyRecipients_Text"),
                    true, ignore: () =>
                    {
                        _message.RebuildIntoQuote(true);
                        LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
                        return true;
                    },
                    ignoreLabel: resolveTooltip,
                    ignoreTooltip: resolveButtonTooltip,
                    resolve: () =>
                    {
                        // Removals are started without being awaited, while additions are made
                        // directly; Resolved is logged right after.
                        toMany.Map(s => _message.Recipients.RemoveRecipientAsync(new EmailAddress(s)).Forget());
                        required.ForEach(s => _message.Recipients.AddRecipient(new EmailAddress(s), true));
                        LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                        return true;
                    },
                    resolveLabel: ignore,
                    resolveTooltip: ignoreTooltip,
                    forItems: violations);
            }
            else
            {
                UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
            }
        }

        /// <summary>
        /// Does nothing when there is no expiration object. With secure sending on and an
        /// expiration set but not set correctly, it adds a blocking action whose resolve resets the
        /// expiration. The second condition is the exact negation of the first, so every other case
        /// untriggers the rule.
        /// </summary>
        private void CheckScheduledExpiration()
        {
            if (_message?.Expiration != null)
            {
                var businessRuleId = EInternalActions.IncompleteScheduledExpiration.GetDescription();
                if (_message.SendWithMelvimex && _message.Expiration.ExpirationSet &&
                    _message.Expiration.ExpirationSetCorrectly == false)
                {
                    LogPluginBusinessRule(businessRuleId, true, ActionType.Information,
                                                BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                    AddInternalAction(
                        EInternalActions.IncompleteScheduledExpiration, ActionType.Information,
                        ResourceProvider.GetString("melvimexScheduledExpirationIncorrectly_Text"),
                        true, resolve: () =>
                        {
                            _message.Expiration.ResetExpiration();
                            LogPluginBusinessRule(businessRuleId, true, ActionType.Information,
                                                    BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                            return true;
                        },
                        resolveLabel: ResourceProvider.GetString("melvimexActionCustomExpirationResolve_Text"),
                        resolveTooltip: ResourceProvider.GetString("melvimexActionCustomExpirationResolve_Tooltip"),
                        keepHandled: false);
                    return;
                }

                if (_message.SendWithMelvimex == false || _message.Expiration.ExpirationSet == false ||
                    _message.Expiration.ExpirationSetCorrectly)
                {
                    UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information,
                                                        BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
                }
            }
        }

        /// <summary>
        /// Adds a non-blocking notice when a reply with a set body has a subject that differs from
        /// the conversation's. Resolve rebuilds the message into a quote, and ignore only logs
        /// Dismissed. Otherwise the rule is untriggered.
        /// </summary>
        private void CheckSubject()
        {
            var businessRuleId = EInternalActions.ChangedReplySubject.GetDescription();
            if (_message.Conversation.IsReply && _message.Bodies.BodyHasBeenSet &&
                _message.Bodies.OriginalSubject != _message.Conversation.Subject)
            {
                var resolveLabel = ResourceProvider.GetString("melvimexActionReplySubjectChangeResolve_Text");
                var resolveTooltip = ResourceProvider.GetString("melvimexActionReplySubjectChangeResolve_Tooltip");
                var ignoreLabel = ResourceProvider.GetString("melvimexActionReplySubjectChangeIgnore_Text");
                var ignoreTooltip = ResourceProvider.GetString("melvimexActionReplySubjectChangeIgnore_Tooltip");

                LogPluginBusinessRule(businessRuleId, false, ActionType.Information,
                                        BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                AddInternalAction(
                    EInternalActions.ChangedReplySubject, ActionType.Information,
                    ResourceProvider.GetString("melvimexActionReplySubjectChange_Text"),
                    false, ignore: () =>
                    {
                        LogPluginBusinessRule(businessRuleId, false, ActionType.Information,
                                                BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
                        return true;
                    },
                    ignoreLabel: ignoreLabel,
                    ignoreTooltip: ignoreTooltip,
                    resolve: () =>
                    {
                        _message.RebuildIntoQuote(true);
                        LogPluginBusinessRule(businessRuleId, false, ActionType.Information,
                                                BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
                        return true;
                    },
                    resolveLabel: resolveLabel,
                    resolveTooltip: resolveTooltip,
                    keepHandled: false
                );
                return;
            }
            UntriggerBusinessRuleIfTriggered(businessRuleId, false, ActionType.Information,
                                                BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
        }

        /// <summary>
        /// Adds a non-blocking notice, with an ignore button only, on replies whose incoming
        /// conversation has inactive participants. The notice names the message's recipients that
        /// match those participants, comparing EmailAddress objects built from the participants'
        /// emails. It still triggers when none of those participants is a recipient, and then names
        /// nobody.
        /// </summary>
        private void CheckSuspendedRecipients()
        {
            var businessRuleId = EInternalActions.SuspendedRecipients.GetDescription();
            if (_message.Conversation.IsReply && _message.Conversation.IncomingMessage?.Conversation.Participants.Any(p => p.Active == false) == true)
            {
                var suspendedParticipants = _message.Conversation.IncomingMessage.Conversation.Participants.Where(p => p.Active == false)
                                                                    .Select(p => new EmailAddress(p.Email)).ToList();
                var recipients = _message.Recipients.Recipients.Where(r => suspendedParticipants.Contains(r.Contact.EmailAddress))
                                                        .ToList();
                var violations = recipients.Cast<IMelvimexViolationBase>().ToList();

                var ignore = string.Format(ResourceProvider.GetString("melvimexActionCustomSuspendedRecipientIgnore_Tooltip"),
                                            string.Join(", ", recipients
                                                                .Select(r => r.Contact.EmailAddress.Original))
                                    );

                LogPluginBusinessRule(businessRuleId, false, ActionType.Information,
                                        BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);

                AddInternalAction(
                    EInternalActions.SuspendedRecipients, ActionType.Information,
                    ResourceProvider.GetString("melvimexActionCustomSuspendedRecipients_Text"),
                    false, ignore: () =>
                    {
                        LogPluginBusinessRule(businessRuleId, false, ActionType.Information,
                                                BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
                        return true;
                    },
                    ignoreTooltip: ignore, forItems: violations
                );
                return;
            }
            UntriggerBusinessRuleIfTriggered(businessRuleId, false, ActionType.Information,
                                                BusinessRuleViolationChanged.EViolationChangeType.UNTRIGGERED);
        }

        /// <summary>
        /// Turns the current server compliance results into actions. Inside a DoAction scope it
        /// only records that a check is pending. Otherwise it stores each preprocessed violation
        /// through AddViolationByType, marks server actions missing from the new ids indirectly
        /// handled, and handles orphaned AutoResolve notices when there are results. It also flags
        /// the actions of untriggered results for analytics. Errors are logged rather than thrown,
        /// and the finally block marks the message validated even after an error or the early
        /// return.
        /// </summary>
        private void CheckValidations()
        {
            try
            {
                if (_inAction)
                {
                    _checkViolation = true;
                    return;
                }

                //Add all violations.
                var ids = PreProcessViolations(_message.Validation.SecurityComplianceResults).Select(AddViolationByType).ToList();

                //Handle all violations that have been resolved and are not internal ones.
                Actions.Where(a => a.Value.Internal == false && ids.Contains(a.Key) == false).Map(x => x.Value.IndirectHandled());

                if (_message.Validation.SecurityComplianceResults?.Count > 0)
                {
                    //Handle all internal violations without a parent
                    Actions.Where(a => a.Value.ActionType == ActionType.AutoResolve && a.Value.Handled == false && ids.Contains(a.Value.ParentActionId) == false).Map(x => x.Value.IndirectHandled());
                }

                // Flagging the actions of untriggered results makes LogPluginBusinessRule log the
                // next Triggered event for their id again.
                var untriggeredResultsId = _message.Validation.UntriggeredValidationResults.Select(v => v.BusinessRuleId).ToList() ?? new List<string>();
                foreach (var a in Actions.Where(a => untriggeredResultsId.Contains(a.Value.Id)))
                {
                    a.Value.ActionShouldBeIgnoredForAnalytics = true;
                }

                // Cleared only on this success path; if an exception is thrown earlier, a pending
                // check stays pending.
                _checkViolation = false;
                // Example: a previous run with 3 ids followed by this one with 0 raises Actions
                // and stores 0; a later run with 0 raises nothing.
                if (ids.Any() || _previouslyCheckedValidationCount > 0)
                {
                    _previouslyCheckedValidationCount = ids.Count;
                    OnPropertyChanged(EPropertyChanged.Actions);
                }
            }
            catch (System.Exception e)
            {
                _melvimexLogReporter.LogException(e, ELogLevel.Error, _message?.Account);
            }
            finally
            {
                // Also runs after the deferred early return and after exceptions.
                _message.Validation.IsValidated = true;

                _melvimexLogReporter.LogMessage($"Message with id {_message.MelvimexMessageId} is validated", ELogLevel.Info);
            }
        }

        /// <summary>
        /// Merges violations that share a business rule id into the first one of each group and
        /// replaces its Recipients and Files with the group's distinct union. Example: r1 {a} and
        /// r1 {a, b} become one r1 {a, b}. The first violation object is changed in place. Because
        /// the query is lazy, this happens each time the result is enumerated, and repeating it
        /// gives the same lists.
        /// </summary>
        private IEnumerable<Violation> CombineViolationsWithSameId(IEnumerable<Violation> violations)
        {
            return violations.GroupBy(c => c.BusinessRuleId).Select(cs =>
            {
                var newViolation = cs.First();
                newViolation.Recipients = (ICollection<string>)cs.SelectMany(x => x.Recipients).Distinct().ToList();
                newViolation.Files = (ICollection<string>)cs.SelectMany(x => x.Files).Distinct().ToList();
                return newViolation;
            }
            );
        }

        /// <summary>
        /// Filters and trims violations after they are merged. Wordlist rules are dropped when one
        /// of their colon-separated id parts matches the last part of a "correspondenceclass" rule
        /// id, so "correspondenceclass:x" suppresses "wordlist:x". RecipientsWithoutSecurity
        /// violations are dropped while SendWithMelvimex is set, or when every one of their
        /// recipients is already in a RecipientsWithCaution violation. Otherwise those caution
        /// recipients are removed from their list, so caution {a} with unsecured {a, b} leaves
        /// unsecured {b}.
        /// </summary>
        private IEnumerable<Violation> ConsolidateViolations(IEnumerable<Violation> violations)
        {
            // Collected from the merged input before any filter runs. An id without ':'
            // contributes itself, since Split then returns the whole id.
            var ignorableWordlists = violations.Where(v => v.BusinessRuleId.Contains("correspondenceclass"))
                            .Select(s => s.BusinessRuleId.Split(':').Last())
                            .ToSet();
            // Recipients named by any TrustedRecipients violation; UnsecuredRecipients violations
            // are checked against this set.
            var trustedRecipients = violations.Where(v => v.ViolationType == EViolationType.TrustedRecipients).SelectMany(v => v.Recipients).ToSet();


            // The first filter drops UnsecuredRecipients violations while secure sending is on.
            // All is true on an empty list, so the second filter always drops an
            // UnsecuredRecipients violation that has no recipients.
            return violations.WhereNot(v => v.ViolationType == EViolationType.UnsecuredRecipients && _message.SendWithMelvimex)
                            .WhereNot(v => v.ViolationType == EViolationType.UnsecuredRecipients
                                           && v.Recipients.All(r => trustedRecipients.Contains(r)))
                            .WhereNot(v => v.BusinessRuleId.Contains("wordlist")
                                           && v.BusinessRuleId.Split(':').Intersect(ignorableWordlists).Any())
                            .Select(v =>
                            {
                                if (v.ViolationType == EViolationType.UnsecuredRecipients)
                                {
                                    // Rewrites the violation's own Recipients rather than a copy.
                                    v.Recipients = v.Recipients.Except(trustedRecipients).ToList();
                                }

                                return v;
                            });
        }

        /// <summary>
        /// Callback of the disposable returned by DoAction. The flag is cleared first so that the
        /// postponed CheckValidations is not deferred again.
        /// </summary>
        private void EndAction(bool x)
        {
            _inAction = false;
            if (_checkViolation) CheckValidations();
        }

        /// <summary>
        /// False for a missing id as well as for an action that is already handled.
        /// </summary>
        private bool IdActionCanBeHandled(string id)
        {
            return Actions.ContainsKey(id) && Actions[id].Handled == false;
        }

        /// <summary>
        /// Blocking follows ShowStopper alone, so an Error-level violation without ShowStopper is
        /// non-blocking but still maps to ActionType.Error.
        /// </summary>
        private bool IsBlocking(Violation violation)
        {
            return violation.ShowStopper;
        }

        /// <summary>
        /// Queues a SERVER business-rule event with the violation's level and type, plus context
        /// built from the current action list, account, draft and instance. A missing analytics
        /// logger makes it a no-op, and any exception is logged instead of reaching the action
        /// callbacks.
        /// </summary>
        private void LogBackendBusinessRule(Violation violation,
                                    BusinessRuleViolationChanged.EViolationChangeType changeType)
        {
            try
            {
                BusinessRuleViolationChanged businessRuleViolationChanged = EventCreator.CreateBusinessRuleViolationChangedEvent(violation.ShowStopper,
                                                                                                                        violation.BusinessRuleId,
                                                                                                                        BusinessRuleViolationChanged.EBusinessRuleType.SERVER,
                                                                                                                        violation.ViolationLevel, changeType,
                                                                                                                        violation.ViolationType);
                ContextBusinessRuleViolationChanged contextBusinessRuleViolationChanged = new ContextBusinessRuleViolationChanged
                {
                    BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(_message.Validations.ActionList),
                    DelegationContext = CoreContextCreator.CreateDelegationContext(_message.Account),
                    ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(_message),
                    ZofpInstanceContextClient = CoreContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
                };

                MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEventInQueue(businessRuleViolationChanged, businessRuleViolationChanged.GetSchema(), contextBusinessRuleViolationChanged, _message?.Account?.AccountId);
            }
            catch (System.Exception e)
            {
                _melvimexLogReporter.LogException(e, ELogLevel.Error, _message?.Account);
            }
        }

        /// <summary>
        /// Queues a CLIENT business-rule event. Triggered is sent only when no action with this id
        /// exists yet, or when the existing one is flagged ActionShouldBeIgnoredForAnalytics; other
        /// change types are always sent. Trace: the first check logs Triggered, and
        /// AddInternalAction then stores the action with the flag false, so a rerun logs nothing.
        /// An untrigger sets the flag through SetHandled, so the next trigger is logged again.
        /// </summary>
        private void LogPluginBusinessRule(string businessRuleId, bool blocking, ActionType violationLevel,
                                    BusinessRuleViolationChanged.EViolationChangeType changeType)
        {
            if (!_message.Validations.ActionList.Any(a => a.Id == businessRuleId)
                || changeType != BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED
                || _message.Validations.ActionList.FirstOrDefault(a => a.Id == businessRuleId)?.ActionShouldBeIgnoredForAnalytics == true)
            {
                try
                {
                    BusinessRuleViolationChanged businessRuleViolationChanged = EventCreator.CreateBusinessRuleViolationChangedEvent(blocking,
                                                                                                                        businessRuleId,
                                                                                                                        BusinessRuleViolationChanged.EBusinessRuleType.CLIENT,
                                                                                                                        violationLevel, changeType);
                    ContextBusinessRuleViolationChanged contextBusinessRuleViolationChanged = new ContextBusinessRuleViolationChanged
                    {
                        BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(_message.Validations.ActionList),
                        DelegationContext = CoreContextCreator.CreateDelegationContext(_message.Account),
                        ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(_message),
                        ZofpInstanceContextClient = CoreContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
                    };

                    MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEventInQueue(businessRuleViolationChanged, businessRuleViolationChanged.GetSchema(), contextBusinessRuleViolationChanged, _message?.Account?.AccountId);
                }
                catch (System.Exception e)
                {
                    _melvimexLogReporter.LogException(e, ELogLevel.Error, _message?.Account);
                }
            }
        }

        /// <summary>
        /// Routes each message change to the checks it can affect; change kinds not listed are
        /// ignored. Within a case the order matters. For example, CheckRecipients runs before
        /// CheckNoBCCWhenForwardingOrReplying, so the latter marks the required-recipients action
        /// handled last in the pass. The quote check runs only while BCC forwarding is disabled in
        /// system configuration.
        /// </summary>
        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.ChangedProperty)
            {
                case EPropertyChanged.imClearValidations:
                    {
                        Clear();
                        break;
                    }
                case EPropertyChanged.Recipients:
                    {
                        CheckRecipients();
                        CheckSuspendedRecipients();
                        CheckAutoFilledRecipients();
                        CheckInvalidRecipients();
                        break;
                    }
                case EPropertyChanged.imUpdateVisibleRecipients:
                    {
                        CheckRecipients();
                        CheckSuspendedRecipients();
                        CheckAutoFilledRecipients();
                        CheckSubject();
                        CheckInvalidRecipients();
                        CheckNoBCCWhenForwardingOrReplying();
                        if (!SystemConfigurationFacade.CurrentValue.EnableBccForwarding)
                        {
                            CheckForQuoteWhenForwarding();
                        }
                        CheckBccInMelvimexSign();
                        break;
                    }
                case EPropertyChanged.imOnlyRequired:
                    {
                        CheckSuspendedRecipients();
                        break;
                    }
                case EPropertyChanged.SendWithMelvimex:
                    {
                        CheckInvalidRecipients();
                        CheckBccInMelvimexSign();
                        CheckNoBCCWhenForwardingOrReplying();
                        if (!SystemConfigurationFacade.CurrentValue.EnableBccForwarding)
                        {
                            CheckForQuoteWhenForwarding();
                        }
                        CheckDeliveryTime();
                        CheckSubject();
                        // When secure sending was turned on automatically, this handler does not
                        // recheck the server results. A null message also skips the recheck, since
                        // null does not equal false.
                        if (_message?.MelvimexEnabledAutomatically == false)
                        {
                            CheckValidations();
                        }

                        break;
                    }
                case EPropertyChanged.Body:
                    {
                        CheckSubject();
                        break;
                    }
                case EPropertyChanged.imSecurityComplianceResults:
                    {
                        if (!CanSkipCheckValidations())
                        {
                            CheckValidations();
                        }
                        break;
                    }
                case EPropertyChanged.imConversationIsForwardAll:
                {
                        CheckForwardValidation();
                        if (!SystemConfigurationFacade.CurrentValue.EnableBccForwarding)
                        {
                            CheckForQuoteWhenForwarding();
                        }
                        CheckNoBCCWhenForwardingOrReplying();
                        break;
                    }
                case EPropertyChanged.imUpdateVisibleExpiration:
                case EPropertyChanged.Expiration:
                    {
                        CheckScheduledExpiration();
                        break;
                    }
                case EPropertyChanged.DeferredDeliveryTime:
                    {
                        CheckDeliveryTime();
                        break;
                    }
                case EPropertyChanged.imMelvimexSignDocumentsPrepared:
                    {
                        CheckMelvimexSignDocumentsPrepared();
                        break;
                    }
                case EPropertyChanged.imNoHeadersReceived:
                    {
                        HandleTrustedDomainsRule();
                        break;
                    }
            }
        }

        /// <summary>
        /// Skips revalidation only when secure sending was switched on automatically, the message
        /// is already validated, there are no human-error results, and every compliance result is
        /// RecipientsWithoutSecurity. ConsolidateViolations drops that type while SendWithMelvimex
        /// is set.
        /// </summary>
        private bool CanSkipCheckValidations()
        {
            return _message?.MelvimexEnabledAutomatically == true
                   && _message.Validation.IsValidated
                   && _message.Validation.HumanErrorDetectionResults.Any() == false
                   && _message.Validation.SecurityComplianceResults.Any(x => x.ViolationType != EViolationType.UnsecuredRecipients) == false;
        }

        /// <summary>
        /// Merges by rule id before consolidating, so the filters see one violation per id carrying
        /// all its recipients and files.
        /// </summary>
        private IEnumerable<Violation> PreProcessViolations(IEnumerable<Violation> violations)
        {
            return violations.Transform(CombineViolationsWithSameId)
                             .Transform(ConsolidateViolations);
        }

        /// <summary>
        /// Handled and the analytics flag change together. A handled action makes
        /// LogPluginBusinessRule log its next Triggered event, and an unhandled one clears that
        /// flag.
        /// </summary>
        private void SetHandled(string id, bool isHandled)
        {
            Actions[id].Handled = isHandled;
            Actions[id].ActionShouldBeIgnoredForAnalytics = isHandled;
        }

        /// <summary>
        /// Marks an existing unhandled action handled and raises Actions, returning true only then.
        /// The Actions event depends on Handled reading true after the assignment.
        /// </summary>
        private bool RemoveByIdAsHandled(string id)
        {
            if (IdActionCanBeHandled(id))
            {
                Actions[id].Handled = true;

                if (Actions[id].Handled)
                {
                    OnPropertyChanged(EPropertyChanged.Actions);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only Error maps to ActionType.Error; Suggestion, Warning and any other level map to
        /// Information.
        /// </summary>
        private ActionType TranslateViolationLevel(EViolationLevel level)
        {
            switch (level)
            {
                case EViolationLevel.Suggestion:
                    {
                        return ActionType.Information;
                    }
                case EViolationLevel.Warning:
                    {
                        return ActionType.Information;
                    }
                case EViolationLevel.Error:
                    {
                        return ActionType.Error;
                    }
                default:
                    {
                        return ActionType.Information;
                    }
            }
        }

        /// <summary>
        /// Logs and marks handled only an existing, unhandled action, so repeated untrigger passes
        /// log once. The change type is passed through unchanged.
        /// </summary>
        private void UntriggerBusinessRuleIfTriggered(string businessRuleId, bool blocking, ActionType actionType,
                                                                BusinessRuleViolationChanged.EViolationChangeType violationChangeType)
        {
            if (IdActionCanBeHandled(businessRuleId))
            {
                LogPluginBusinessRule(businessRuleId, blocking, actionType, violationChangeType);
                SetHandled(businessRuleId, true);
            }
        }

        /// <summary>
        /// Marks the action handled without logging; a missing or already handled action is left
        /// alone.
        /// </summary>
        private void HideBusinessRule(string businessRuleId)
        {
            if (!Actions.ContainsKey(businessRuleId))
            {
                return;
            }

            if (Actions[businessRuleId].Handled == false) //hide the rule
            {
                SetHandled(businessRuleId, true);
            }
        }

        /// <summary>
        /// Only an action handled through Ignore is shown again; one handled by accept, resolve or
        /// auto-resolve stays handled.
        /// </summary>
        private void ShowBusinessRule(string businessRuleId)
        {
            if (!Actions.ContainsKey(businessRuleId))
            {
                return;
            }

            if (Actions[businessRuleId].Handled == true && Actions[businessRuleId].HandledMode == HandledMode.Ignore) //show the rule
            {
                SetHandled(businessRuleId, false);
            }
        }
        /// <summary>
        /// Ignore callback of AutoResolve notices; it has no side effects and just returns true.
        /// </summary>
        static internal bool ConfirmAutoResolve()
        {
            return true;
        }

        /// <summary>
        /// True only when the message is among the quoted ids and its quote holds at least one
        /// non-BCC message. A null Quote or null quoted ids count as false.
        /// </summary>
        private bool IsQuotedWithVisibleRecipients(ConversationMessageResponse m)
        {
            return _message.Conversation.QuotedMessageIds?.Contains(m.Id) == true && m.Quote?.Messages.Any(qm => !qm.Bcc) == true;
        }
    }
}
