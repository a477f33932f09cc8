/*
 * Keeps the set of validation actions for one outgoing message and rebuilds it whenever the
 * message raises a property change. Server violations from SecurityComplianceResults are merged by
 * rule id, filtered against each other, and sent by violation type to builders that attach accept,
 * ignore and resolve callbacks. Client-side checks on recipients, subject, BCC, expiration,
 * delivery time and sign documents either add an internal action or mark their open action handled
 * once the condition clears. Every addition goes through AddAction, which merges by id and
 * subscribes to each new action so that its Handled changes are raised again. DoAction holds back
 * CheckValidations until EndAction runs, and analytics events record each rule being triggered,
 * dismissed, resolved or auto-resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Analytics;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Conversations;
using Melvimex.Core;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Provider.Contracts;
using Melvimex.Files;
using Melvimex.Internal.Analytics.Creator;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Preferences;
using Melvimex.Recipients;
using Melvimex.Validation;
using CoreContextCreator = Melvimex.Core.Analytics.Creator.ContextCreator;
using Provider = Melvimex.Localization.Provider;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
  /// <summary>
  /// A MelvimexValidation is a component that holds all <see cref="IMelvimexValidationAction"/> for that the <see cref="_message"/> creates.
  /// </summary>
  public class MelvimexValidations : MelvimexBase, IMelvimexValidations
  {
    /// <summary>
    /// The message whose state every check reads; its PropertyChanged event drives all checks, and
    /// the action callbacks capture it to change recipients, files or sending mode.
    /// </summary>
    private readonly IMelvimexMessageOutlookEmail _message;
    /// <summary>
    /// Backing store keyed by action id. A server rule uses its BusinessRuleId, and an internal
    /// check uses its enum description; either can carry a "+extra" suffix from AddExtraId. All
    /// access goes through Actions so that the confidentiality rule applies.
    /// </summary>
    private readonly IDictionary<string, IMelvimexValidationAction> _actions;
    /// <summary>
    /// Read in AddViolationAction: a rebuilt server action whose id is in this set, and which can
    /// be ignored, is ignored straight away.
    /// </summary>
    private readonly HashSet<string> _ignoredIds;

    /// <summary>
    /// Set when CheckValidations is asked for while _inAction is true, so that EndAction knows to
    /// run the deferred check; a completed run clears it.
    /// </summary>
    private bool _checkViolation;
    /// <summary>
    /// True between DoAction and EndAction. Volatile makes a write from one thread visible to reads
    /// of the flag on other threads.
    /// </summary>
    private volatile bool _inAction;
    /// <summary>
    /// Number of server actions the last CheckValidations run produced. It lets a run that produces
    /// none still raise Actions when the previous run had some, for example 2 then 0 raises, but 0
    /// then 0 does not.
    /// </summary>
    private int _previouslyCheckedValidationCount;

    /// <inheritdoc />
    public IReadOnlyList<IMelvimexValidationAction> ActionList => Actions.Values.ToList().AsReadOnly();

    /// <inheritdoc />
    public IDictionary<string, IMelvimexValidationAction> Actions
    {
      get
      {
        // While the message is highly confidential each read returns a fresh empty dictionary.
        // Callers therefore see no actions and UserInteractionRequired is false, and any writes
        // made through this getter go into that throwaway dictionary.
        if (_message.IsHighlyConfidentialMessage)
        {
          return new Dictionary<string, IMelvimexValidationAction>();
        }

        return _actions;
      }
    }

    /// <inheritdoc />
    public bool IsValid => _message.Validation.IsValidatedAsCorrectMessageContent && !UserInteractionRequired;

    /// <inheritdoc />
    public bool UserInteractionRequired => Actions.Values.Any(a => !a.Handled && a.HandlingRequiresUserInteraction);

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="message">The message</param>
    public MelvimexValidations(IMelvimexMessageOutlookEmail message)
    {
      // The collections are created before the event subscription below, so a change raised during
      // construction finds them ready.
      _actions = new Dictionary<string, IMelvimexValidationAction>();
      _ignoredIds = new HashSet<string>();
      _inAction = false;
      _checkViolation = false;

      _message = message;
      // From here on every change on the message is routed to Message_PropertyChanged, which picks
      // the checks to run.
      _message.PropertyChanged += Message_PropertyChanged;
    }

    /// <inheritdoc />
    public void Clear()
    {
      // With no actions nothing is raised; otherwise each action is unsubscribed before the clear,
      // so removed actions stop forwarding their Handled changes to this object.
      if (Actions?.Count > 0)
      {
        Actions.Map(a => { a.Value.PropertyChanged -= Action_PropertyChanged; });
        Actions.Clear();
        OnPropertyChanged(EPropertyChanged.Actions);
      }
    }

    /// <inheritdoc />
    public IDisposable DoAction()
    {
      // Marks an action in progress so that CheckValidations only records its request. The
      // returned object is built with EndAction as its callback, and EndAction clears the flag and
      // runs any check that was held back.
      _inAction = true;
      return new DisposableAction<bool>(true, EndAction);
    }

    /// <summary>
    /// Rebuilds actions from stored preferences by clearing the set and adding a copy of each
    /// stored entry through AddAction. The copied fields include no accept, ignore or resolve
    /// callbacks, so restored actions carry none until a later check supplies an action with the
    /// same id.
    /// </summary>
    void IMelvimexBusinessRulesValidations.ApplyPreferences(MelvimexValidationPreferences preferences)
    {
      Actions.Clear();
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
    /// Inverse of ApplyPreferences. It replaces preferences.Actions with a new list, takes each Id
    /// from the dictionary key rather than from the action, and copies labels and state but no
    /// callbacks.
    /// </summary>
    void IMelvimexBusinessRulesValidations.FillPreferences(MelvimexValidationPreferences preferences)
    {
      preferences.Actions = Actions.Select(a => new MelvimexActionPreferences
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
    /// Only Handled changes are forwarded upward, so listeners can refresh validity when the user
    /// handles an action.
    /// </summary>
    private void Action_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.ChangedProperty == EPropertyChanged.Handled)
      {
        OnPropertyChanged(EPropertyChanged.Handled);
      }
    }

    private string AddAccessRightsViolation(Violation violation)
    {
      // True only when the first recipient without ValidSecurity has a Direct verification. Later
      // such recipients are not examined, and with no such recipient the null-conditional chain
      // yields null, which gives false.
      var userWithoutGSK = _message.Recipients.Recipients.FirstOrDefault(r => !r.ValidSecurity)?.Verifications.FirstOrDefault(x => x.VerificationType == EVerificationType.Direct) != null;

      // In positional order this passes the ignore callback, its label and tooltip, then the
      // resolve callback, label and tooltip. Ignore is offered only when userWithoutGSK is true,
      // and resolve is always offered; both callbacks return false.
      return AddViolationAction(violation, null, null, null, userWithoutGSK ? delegate
      {
        // Ignoring applies DoNotUseAccessRight to every recipient lacking ValidSecurity, not only
        // the one examined above.
        _message.Recipients.Recipients.Where(r => !r.ValidSecurity).Map(r => r.DoNotUseAccessRight());

        LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
        // The envelope is revalidated after access rights change so that the server rule is
        // evaluated again against the new state.
        _message.Validation.RevalidateEnvelope();
        return false;
      } : (Func<bool>)null, userWithoutGSK ? Provider.ResourceProvider.GetString("melvimexActionButtonMissingSecurityIgnore_Text", true) : null,
      Provider.ResourceProvider.GetString("melvimexActionToolTipMissingSecurityIgnore_Text", true), null, null, delegate
      {
        // Resolving opens the security rights dialog for this message, then logs and revalidates
        // the envelope the same way as ignoring does.
        _melvimexUIController.ShowCompleteSecurityRights(_message);
        LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
        _message.Validation.RevalidateEnvelope();
        return false;
      }, Provider.ResourceProvider.GetString("melvimexActionButtonMissingSecurity_Text", true),
      Provider.ResourceProvider.GetString("melvimexActionToolTipMissingSecurity_Text", true));
    }

    /// <summary>
    /// Central insert-or-merge used by every builder. When autoResolve is set and a callback is
    /// given, the action auto-resolves first and the callback receives the result and the id. The
    /// action is then stored under its id, or merged into the action already stored there.
    /// </summary>
    private IMelvimexValidationAction AddAction(IMelvimexValidationAction action, bool autoResolve = false, bool keepHandled = false, Action<bool, string> afterAutoResolve = null)
    {
      if (autoResolve && afterAutoResolve != null)
      {
        // This runs before the new action is stored, so the callback still sees whatever action
        // held this id before.
        afterAutoResolve.Invoke(action.AutoResolve(), action.Id);
      }

      // A duplicate id never raises EPropertyChanged.Actions, because the set of keys is
      // unchanged; only new ids raise it.
      // Read once: while the message is highly confidential each read gives a new dictionary.
      var actions = Actions;
      if (actions.ContainsKey(action.Id))
      {
        // The existing instance stays in the dictionary and takes on the new state through
        // Replace. Handled state is kept when the caller asks for it or when the stored action was
        // handled by auto-resolve, so an auto-resolved rule is not reopened by a rerun.
        actions[action.Id].Replace(action, keepHandled || actions[action.Id].HandledMode == HandledMode.AutoResolve);
      }
      else
      {
        actions[action.Id] = action;
        // Only a newly stored action is subscribed, so a merged id never gets a second
        // subscription.
        action.PropertyChanged += Action_PropertyChanged;
        OnPropertyChanged(EPropertyChanged.Actions);
      }

      // For a duplicate id this returns the older stored object, not the argument, so callers must
      // use the returned action.
      return actions[action.Id];
    }

    /// <summary>
    /// Builds a composite id: ("R1", "R2") gives "R1+R2", ("R1", null) gives "R1", and an empty
    /// extra gives "R1+".
    /// </summary>
    private string AddExtraId(string id, string idExtra)
    {
      return id + (idExtra == null ? "" : $"+{idExtra}");
    }

    /// <summary>
    /// Files that are unsecured for particular recipients get the same offer as invalid recipients:
    /// turning on secure sending.
    /// </summary>
    private string AddFilesToRecipientsViolation(Violation violation)
    {
      return AddToRecipientsViolation(violation);
    }

    private string AddFilesViolation(Violation violation)
    {
      // The forgotten-attachments rule is dropped when at least one file is already secured.
      // Returning null puts a null into the id list of CheckValidations, so no server action is
      // kept for it.
      if (violation.BusinessRuleId == EExternalActions.AttachmentsForgotten.GetDescription())
      {
        if (_message.MessageFiles.Files.Count(f => f.Secured) > 0)
        {
          return null;
        }
      }

      // Maps the server file ids to local files by OnServerID, drops ids with no local match, and
      // keeps each file's Identifier for removal.
      var files = violation
        .Files
        .Select(f => _message.MessageFiles.Files.FirstOrDefault(x => x.OnServerID == f))
        .Where(f => f != null)
        .Select(f => f.Identifier)
        .ToList();

      Func<bool> action = null;

      // Removing the files is offered only when at least one listed file exists locally.
      if (files.Count > 0)
      {
        action = delegate
        {
          LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
          // Each matched file is removed with RemoveFiles after the resolution has been logged.
          files.Map(f => _message.MessageFiles.RemoveFiles(f, true));
          return true;
        };
      }

      string languageString = null;
      // A not-ready file is forced to Error and ShowStopper before IsBlocking is called below, so
      // it always takes the blocking branch.
      if (violation.BusinessRuleId == EExternalActions.NotReady.GetDescription())
      {
        violation.ViolationLevel = EViolationLevel.Error;
        violation.ShowStopper = true;
        languageString = null;
      }

      // The joined names fill the tooltip format, for example two matched files give "a.pdf,
      // b.docx".
      var filenames = string.Join(", ", files.Select(f => f.Name));
      var header = Provider.ResourceProvider.GetString("melvimexActionCustomFilesResolve_Text", true);
      var header2 = string.Format(Provider.ResourceProvider.GetString("melvimexActionCustomFilesResolve_Tooltip", true), filenames);

      // Non-blocking: the user may ignore, or resolve by removing the files, using the resolve
      // label and tooltip. Blocking: removing the files is the accept callback under the same
      // texts, and no ignore is offered.
      if (!IsBlocking(violation))
      {
        return AddViolationAction(violation, null, null, null, () => IgnoreAction(violation), null, null, null, null, action, header, header2, languageString);
      }
      else
      {
        return AddViolationAction(violation, action, header, header2, null, null, null, null, null, null, null, null, languageString);
      }
    }

    /// <summary>
    /// Ignore is attached only when the violation is a show-stopper; a non-blocking generic
    /// violation gets no callbacks and shows only its description.
    /// </summary>
    private string AddGenericViolation(Violation violation)
    {
      Func<bool> ignore = null;

      if (IsBlocking(violation))
      {
        ignore = () => IgnoreAction(violation);
      }

      return AddViolationAction(violation, null, null, null, ignore);
    }

    /// <summary>
    /// Builds an action for a client-side check. It is marked Internal, which keeps it out of the
    /// server sweep in CheckValidations. Null details become empty text and a missing item list
    /// becomes an empty list. It never auto-resolves, and keepHandled is passed through to
    /// AddAction.
    /// </summary>
    private string AddInternalAction(EInternalActions actionId, ActionType actionType, string details,
      bool blocking, Func<bool> accept = null, string acceptLabel = null, string acceptTooltip = null,
      Func<bool> ignore = null, string ignoreLabel = null, string ignoreTooltip = null,
      Func<bool> resolve = null, string resolveLabel = null, string resolveTooltip = null,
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
        ParentActionId = parentActionId,
      }, false, keepHandled);

      // The stored id is returned; for a repeated check this is the id of the existing action that
      // was merged.
      return action.Id;
    }

    /// <summary>
    /// Returns an empty id for Melvimex Sign messages, so no action is created for them.
    /// </summary>
    private string AddTrustedToRecipientsViolation(Violation violation)
    {
      if (IsMelvimexSignMessage())
      {
        return string.Empty;
      }

      // Sorting fixes the order of the joined list, so ["b@x", "a@x"] displays as "a@x, b@x".
      var recipients = violation.Recipients.OrderBy(r => r).ToList();
      var header = Provider.ResourceProvider.GetString("melvimexActionCustomInvalidRecipientsResolve_Text", true);
      var header2 = Provider.ResourceProvider.GetString("melvimexDraftRecipientRemove_Tooltip", true);
      var recipientEmails = string.Join(", ", recipients);
      // Removal is not offered when sending with Melvimex or for the too-many-recipients rule.
      var toMany = _message.SendWithMelvimex || violation.BusinessRuleId == EExternalActions.TooManyRecipients.GetDescription();

      if (!IsBlocking(violation))
      {
        // Non-blocking: ignore, with a tooltip that appends the recipients to the description,
        // plus a resolve that removes them. Resolve is null when toMany is true, so then only
        // ignore is available.
        return AddViolationAction(violation, null, null, null, () => IgnoreAction(violation), null, $"{violation.Description} ({recipientEmails})", null, null, toMany ? (Func<bool>)null : delegate
        {
          // Only the recipients named by the violation are removed, each waited for before true is
          // returned.
          recipients.Map(s => _message.Recipients.RemoveRecipientAsync(new EmailAddress(s)).Wait());

          // Logged as a plugin rule with level Error even though the violation came from the
          // server.
          LogPluginBusinessRule(violation.BusinessRuleId, violation.ShowStopper, ActionType.Error, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
          return true;
        }, header, header2);
      }
      else
      {
        // The blocking form carries only an accept label and a resolve tooltip and no callbacks,
        // so the user has to edit the recipients by hand.
        return AddViolationAction(violation, null, header, null, null, null, null, null, null, null, null, header2);
      }
    }

    /// <summary>
    /// In the non-blocking case, "resolve" switches on Melvimex sending, except when Melvimex is
    /// already on or the rule is too-many-recipients.
    /// </summary>
    private string AddToRecipientsViolation(Violation violation)
    {
      var recipients = violation.Recipients.OrderBy(r => r).ToList();
      var recipientEmails = string.Join(", ", recipients);
      var header = Provider.ResourceProvider.GetString("melvimexResolveAction_Activate_Text", true);
      var header2 = Provider.ResourceProvider.GetString("melvimexResolveAction_Activate_Tooltip", true);
      // Same rule as in AddTrustedToRecipientsViolation: with sending already on, or for too many
      // recipients, there is nothing to switch on.
      var toMany = _message.SendWithMelvimex || violation.BusinessRuleId == EExternalActions.TooManyRecipients.GetDescription();

      if (!IsBlocking(violation))
      {
        // EnableMelvimexAction is passed in the resolveIgnore slot. It becomes ActionResolve and
        // also sets IgnoreOnceAcceptedOrResolved on the action.
        return AddViolationAction(violation, null, null, null, () => IgnoreAction(violation), null, $"{violation.Description} ({recipientEmails})", null, toMany ? (Func<bool>)null : () => EnableMelvimexAction(violation), null, header, header2);
      }
      else
      {
        // The blocking form only labels the accept button and attaches no callback.
        return AddViolationAction(violation, null, header, header2);
      }
    }

    /// <summary>
    /// Returns false without changes in DLP-only mode. Otherwise it turns on Melvimex sending and
    /// logs the change, then blocks until the contact refresh finishes. It runs on the thread pool,
    /// which keeps the calling thread's synchronization context out of the awaits. A failed refresh
    /// returns false even though SendWithMelvimex has already been set.
    /// </summary>
    private bool EnableMelvimexAction(Violation violation)
    {
      if (SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode == true)
      {
        // In DLP-only mode Melvimex should not automatically be enabled
        return false;
      }
      else
      {
        // Copied from the account setting before SendWithMelvimex is set. Any handling of the
        // SendWithMelvimex change, such as CanSkipCheckValidations, then reads the new value.
        _message.MelvimexEnabledAutomatically = _message.Account.Settings.EnableMelvimexOnBusinessRuleTrigger.Value;
        _message.SendWithMelvimex = true;
        LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
        try
        {
          // Any exception from the refresh, including one from an inner task, lands in the catch
          // and turns into false.
          Task.Run(async () => await UpdateSecureEmailForRecipientsAsync(violation)).GetAwaiter().GetResult();
        }
        catch (Exception)
        {
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Refreshes contact details for recipients whose verifications are missing or flagged
    /// NeedsUpdate, all at the same time.
    /// </summary>
    private async Task UpdateSecureEmailForRecipientsAsync(Violation violation)
    {
      var recipientsToBeUpdated = _message.Recipients.Recipients
              .Where(r => r.Contact.Verifications == null || r.Contact.NeedsUpdate)
              .ToList();

      // With no account or contact book, a completed task is used in place of the update, so that
      // recipient is skipped instead of failing.
      var tasksToBeUpdated = recipientsToBeUpdated
        .Select(r => _message.Account?.ContactBook?.UpdateSecureEmailContactDetailsAsync(r.Contact) ?? Task.CompletedTask);

      // WhenAll fails if any update fails, and that exception reaches the caller.
      await Task.WhenAll(tasksToBeUpdated);
    }

    /// <summary>
    /// Shared ignore callback: it logs a server-rule dismissal and returns true.
    /// </summary>
    private bool IgnoreAction(Violation violation)
    {
      LogBackendBusinessRule(violation, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
      return true;
    }

    private string AddUnsecuredRecipientViolation(Violation violation)
    {
      // All four must hold for secure sending to be forced through auto-resolve: an
      // unsecured-recipient rule, the account setting on, a level below Error, and a message not
      // already being sent.
      var condition = violation.ViolationType == EViolationType.UnsecuredRecipient
        && _message.Account.Settings.EnableMelvimexOnBusinessRuleTrigger.Value == true
        && violation.ViolationLevel != EViolationLevel.Error
        && !_message.IsBeeingSent;

      bool? canForceSecureSend = condition;

      // If the user set the Melvimex-send manually, do not allow the rule to forcibly set the Melvimex-send
      if (_message.SendWithMelvimex || _message.SecureSendingTurnedOffManually)
      {
        // Null instead of false; AddViolationAction treats null as false, so the action does not
        // auto-resolve either way.
        canForceSecureSend = null;
      }

      var header = Provider.ResourceProvider.GetString("melvimexActionCustomUnsecureResolve_Text", true);
      var header2 = Provider.ResourceProvider.GetString("melvimexActionCustomUnsecureResolve_Tooltip", true);
      var description = violation.Description;

      if (!IsBlocking(violation))
      {
        // Non-blocking: ignore, or resolve by enabling secure sending. The force flag may
        // auto-resolve it at once, and the description becomes the details of any AutoResolve
        // action.
        return AddViolationAction(violation, null, null, null, () => IgnoreAction(violation), null, null, null, null, () => EnableMelvimexAction(violation), header, header2, canForceSuccesfullySendWithMelvimexIfResolveTriggered: canForceSecureSend, violationDescription: description);
      }
      else
      {
        // Blocking: enabling secure sending is the accept callback, and the same force flag and
        // description are passed through.
        return AddViolationAction(violation, () => EnableMelvimexAction(violation), header, header2, null, null, null, null, null, null, null, null, null, canForceSecureSend, description);
      }
    }

    private string AddFailureToUseBCCViolation(Violation violation)
    {
      var header = Provider.ResourceProvider.GetString("melvimexActionMoveToBCC_Text", true);
      var header2 = Provider.ResourceProvider.GetString("melvimexActionMoveToBCC_Tooltip", true);

      if (!IsBlocking(violation))
      {
        // Both branches resolve by moving recipients to BCC; only the non-blocking form also
        // offers ignore, with the description as its tooltip.
        return AddViolationAction(violation, null, null, null, () => IgnoreAction(violation), null, violation.Description, null, null, () =>
        {
          _message.Recipients.MoveRecpientsToBCC();

          LogPluginBusinessRule(violation.BusinessRuleId, violation.ShowStopper, ActionType.Error, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
          // The envelope is revalidated after the move so the BCC rule is re-evaluated on the new
          // recipient layout.
          _message.Validation.RevalidateEnvelope();
          return true;
        }, header, header2);
      }
      else
      {
        return AddViolationAction(violation, null, null, null, null, null, null, null, null, () =>
        {
          _message.Recipients.MoveRecpientsToBCC();

          LogPluginBusinessRule(violation.BusinessRuleId, violation.ShowStopper, ActionType.Error, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
          _message.Validation.RevalidateEnvelope();
          return true;
        }, header, header2);
      }
    }

    /// <summary>
    /// Builds an action for a server violation. Blocking comes from ShowStopper and ActionType from
    /// the violation level. acceptIgnore and resolveIgnore take the place of accept and resolve and
    /// set IgnoreOnceAcceptedOrResolved. A true force flag makes AddAction try auto-resolve, and
    /// ids in _ignoredIds are ignored again.
    /// </summary>
    private string AddViolationAction(Violation violation, Func<bool> accept = null, string acceptLabel = null,
      string acceptTooltip = null, Func<bool> ignore = null,
      string ignoreLabel = null, string ignoreTooltip = null, Func<bool> acceptIgnore = null,
      Func<bool> resolveIgnore = null, Func<bool> resolve = null,
      string resolveLabel = null, string resolveTooltip = null, string idExtra = null,
      bool? canForceSuccesfullySendWithMelvimexIfResolveTriggered = default(bool?),
      string violationDescription = null)
    {
      // The related items are the local files whose OnServerID is listed plus the recipients whose
      // address equals one of the listed addresses.
      var forItems = _message.MessageFiles.Files.Where(f => violation.Files.Contains(f.OnServerID)).Cast<IMelvimexViolationBase>()
        .Concat(_message.Recipients.Recipients.Where(r => violation.Recipients.Any(c => r.Contact.EmailAddress.Equals(c)))).ToList();

      // The idExtra suffix lets several actions for one rule sit side by side, and acceptIgnore,
      // when given, is used as the accept callback in place of accept.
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
        IgnoreOnceAcceptedOrResolved = acceptIgnore != null || resolveIgnore != null,
        IsServerSideBusinessRule = true,
      }, canForceSuccesfullySendWithMelvimexIfResolveTriggered ?? false, false, (autoResolveResult, id) =>
      {
        // After a successful auto-resolve, a non-blocking AutoResolve action is added whose parent
        // is the rule id, giving the id "<AutoResolve description>+<rule id>". Its ignore callback
        // only returns true, acting as an acknowledgement.
        if (autoResolveResult)
        {
          AddInternalAction(EInternalActions.AutoResolve, ActionType.AutoResolve, violationDescription, false, null, null, null, () => { return true; },
              Provider.ResourceProvider.GetString("melvimexActionCustomAutoResolveOk_Text", true), null, null, null, null, null, false, id);
        }

        var autoResolveActionId = AddExtraId(EInternalActions.AutoResolve.GetDescription(), id);
        if ((canForceSuccesfullySendWithMelvimexIfResolveTriggered ?? false) == false && Actions.ContainsKey(autoResolveActionId))
        {
          // If the item was forced but cannot be resolved, we cannot automatically resolve it
          Actions[autoResolveActionId].IndirectHandled();
        }
      });

      // An id the user ignored before stays ignored when the rule is rebuilt, provided the new
      // action allows ignoring.
      if (_ignoredIds.Contains(action.Id) && action.CanIgnore)
      {
        action.Ignore();
      }

      return action.Id;
    }

    /// <summary>
    /// Routes a violation by type; OverruleableViolation and any unlisted type both get the generic
    /// action. The result is the action id, or null or empty when a builder chose to create
    /// nothing.
    /// </summary>
    private string AddViolationByType(Violation violation)
    {
      switch (violation.ViolationType)
      {
        case EViolationType.UnsecuredFile:
          return AddFilesViolation(violation);
        case EViolationType.UnsecuredRecipientsFile:
          return AddFilesToRecipientsViolation(violation);
        case EViolationType.ValidRecipient:
          return AddTrustedToRecipientsViolation(violation);
        case EViolationType.InvalidRecipient:
          return AddToRecipientsViolation(violation);
        case EViolationType.UnsecuredRecipient:
          return AddUnsecuredRecipientViolation(violation);
        case EViolationType.AccessRightsViolation:
          return AddAccessRightsViolation(violation);
        case EViolationType.OverruleableViolation:
          return AddGenericViolation(violation);
        case EViolationType.BlindCarbonCopyFailure:
          return AddFailureToUseBCCViolation(violation);
        default:
          return AddGenericViolation(violation);
      }
    }

    private void CheckAutoFilledRecipients()
    {
      // Recipients count when their phone was auto-filled and their selected verification is SMS
      // needing user input.
      var autoFilledRecipients = _message.Recipients.Recipients.Where(r => r.AutoFilledPhone && r.SelectedVerification.VerificationType == EVerificationType.Sms && r.SelectedVerification.RequiresUserInput).ToList();
      var activeActions = new List<string>();

      // One information action is added per such recipient, and only while sending securely; the
      // analytics trigger is logged once for the whole pass.
      if (autoFilledRecipients.Count > 0 && _message.SendWithMelvimex)
      {
        LogPluginBusinessRule("GiveInformationOnAutoFilledRecipients", false, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
        foreach (var recipient in autoFilledRecipients)
        {
          var header = Provider.ResourceProvider.GetString("melvimexActionCustomAutoPhoneRecipientResolve_Text", true);
          var desc = string.Format(Provider.ResourceProvider.GetString("melvimexActionCustomAutoPhoneRecipients_Text", true), recipient.Contact.EmailAddress.Original, recipient.AccessPhoneNumber);
          // The id is the AutoFilledRecipient description plus "+" and the canonical address, so
          // each recipient gets its own action and a rerun merges into it.
          var actionId = AddInternalAction(EInternalActions.AutoFilledRecipient,
            ActionType.Information, desc, false,
            null, null, null,
            delegate
            {
              // Ignore
              LogPluginBusinessRule("GiveInformationOnAutoFilledRecipients", false, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
              return true;
            },
            null, null,
            delegate
            {
              _melvimexUIController.ShowCompleteSecurityRights(_message);
              // Resolving clears AutoFilledPhone, so the next pass no longer selects this
              // recipient and its action is swept as handled.
              recipient.AutoFilledPhone = false;
              LogPluginBusinessRule("GiveInformationOnAutoFilledRecipients", false, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
              return true;
            },
            header, null,
            new List<IMelvimexViolationBase>() { recipient },
            false,
            recipient.Contact.EmailAddress.Canonical);
          activeActions.Add(actionId);
        }
      }

      var idStart = EInternalActions.AutoFilledRecipient.GetDescription();
      // Every AutoFilledRecipient action not produced in this pass is marked handled without
      // logging. This covers removed recipients and secure sending being turned off.
      Actions.Where(a => a.Key.StartsWith(idStart) && !activeActions.Contains(a.Key)).ToList().Map(a =>
      {
        // Silent handling, as the user deleted the recipient directly
        RemoveByIdAsHandled(a.Key);
      });
    }

    /// <summary>
    /// A deferred delivery time blocks Melvimex sending. The fix offered is to turn Melvimex off for
    /// this message.
    /// </summary>
    private void CheckDeliveryTime()
    {
      var businessRuleId = EInternalActions.DeferredDeliveryTimeSet.GetDescription();

      // Triggers only while both a deferred delivery time and secure sending are set.
      if (_message.DeferredDeliveryTimeSet && _message.SendWithMelvimex)
      {
        LogPluginBusinessRule(businessRuleId, true, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
        AddInternalAction(EInternalActions.DeferredDeliveryTimeSet, ActionType.Blocking, Provider.ResourceProvider.GetString("melvimexDeferredDelivery_Title", true), blocking: true, resolve: delegate
        {
          // Resolving turns secure sending off; when the check next runs it finds the condition
          // false and untriggers the rule.
          _message.SendWithMelvimex = false;

          LogPluginBusinessRule(businessRuleId, true, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
          return true;
        }, resolveLabel: Provider.ResourceProvider.GetString("melvimexDeferredDelivery_Resolve", true),
          resolveTooltip: Provider.ResourceProvider.GetString("melvimexDeferredDelivery_ResolveTooltip", true));
        // Returning here skips the untrigger call, which would otherwise close the action just
        // added.
        return;
      }

      // Untrue or unset trigger
      UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Blocking);
    }

    private void CheckForwardValidation()
    {
      var businessRuleId = EInternalActions.InvalidForwardEmail.GetDescription();
      // A forward with no quoted message ids adds a blocking error with no callbacks, so the user
      // must start the forward again; any other case untriggers the rule.
      if (_message.Conversation.IsForwardAll || _message.Conversation.IsForwardSingle)
      {
        if (_message.Conversation.QuotedMessageIds == null ||
            !_message.Conversation.QuotedMessageIds.Any())
        {
          LogPluginBusinessRule(businessRuleId, true, ActionType.Error, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
          AddInternalAction(EInternalActions.InvalidForwardEmail, ActionType.Error, Provider.ResourceProvider.GetString("melvimexForwardEmailIncorrectly_Text", true), true);
          return;
        }
      }

      // Untrue or unset trigger
      UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Error);
    }

    /// <summary>
    /// Check if there are recipients with an invalid email address.
    /// </summary>
    private void CheckInvalidRecipients()
    {
      // The invalid recipients are captured now, so resolving later removes exactly these, even if
      // the recipient list has changed since.
      var invalidEmailAddresses = _message.Recipients.Recipients.Where(r => !r.IsValidEmailAddress).ToList();
      var businessRuleId = EInternalActions.InvalidEmailAddress.GetDescription();

      if (_message.SendWithMelvimex && invalidEmailAddresses.Count > 0)
      {
        LogPluginBusinessRule(businessRuleId, true, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
        AddInternalAction(EInternalActions.InvalidEmailAddress,
          ActionType.Blocking,
          string.Format(Provider.ResourceProvider.GetString("melvimexActionCustomInvalidRecipientsResolveRecipients_Text", true), string.Join(", ", invalidEmailAddresses.Select(e => e.Contact.EmailAddress.Original))),
          blocking: true,
          resolve: delegate
          {
            LogPluginBusinessRule(businessRuleId, true, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
            // Each removal is waited for in turn before the callback returns true.
            invalidEmailAddresses.Map(e => _message.Recipients.RemoveRecipientAsync(e).Wait());
            return true;
          },
          resolveLabel: Provider.ResourceProvider.GetString("melvimexActionCustomInvalidRecipientsResolve_Text", true),
          forItems: invalidEmailAddresses
          .Select<IMelvimexRecipient, IMelvimexViolationBase>(e => e)
          .ToList());

        return;
      }

      // Untrue or unset trigger
      UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Blocking);
    }

    /// <summary>
    /// The trusted-domains server rule is hidden for sign messages and shown otherwise; either way
    /// only an action that already exists is touched.
    /// </summary>
    private void HandleTrustedDomainsRule()
    {
      var businessRuleId = EExternalActions.TrustedDomains.GetDescription();

      if (IsMelvimexSignMessage())
      {
        HideBusinessRule(businessRuleId);
      }
      else
      {
        ShowBusinessRule(businessRuleId);
      }
    }

    /// <summary>
    /// Sign documents are looked up only when a Melvimex message id exists.
    /// </summary>
    private bool IsMelvimexSignMessage()
    {
      // Without a message id there is nothing to look up, so false is returned without calling the
      // provider.
      if (_message.MelvimexMessageId == null)
      {
        return false;
      }

      var nestDocumentsProvider = MelvimexCore.Get<IMelvimexNestDocumentsProvider>();
      return nestDocumentsProvider.HasSignDocuments(_message.MelvimexMessageId.MessageId);
    }

    /// <summary>
    /// Does nothing when Melvimex Sign is disabled in the system configuration.
    /// </summary>
    private void CheckBccInMelvimexSign()
    {
      // Reads the system configuration on every call, so the flag is honoured as soon as it
      // changes.
      if (!MelvimexCore.Get<Microsoft.Extensions.Options.IOptions<Configuration.SystemConfiguration>>().Value.EnableMelvimexSign)
      {
        return;
      }

      var bccEmailAddresses = _message.Recipients.Recipients.Where(r => r.RecipientType == RecipientType.BCC).ToList();
      var businessRuleId = EInternalActions.BccinSecureSignMessage.GetDescription();
      bool isMelvimexSignMessage = IsMelvimexSignMessage();

      // Triggers only when sending securely, the message is a sign message and at least one BCC
      // recipient exists; otherwise any open action is closed.
      if (!(_message.SendWithMelvimex && isMelvimexSignMessage && bccEmailAddresses.Count > 0))
      {
        UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Blocking);
        return;
      }

      LogPluginBusinessRule(businessRuleId, true, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
      AddInternalAction(EInternalActions.BccinSecureSignMessage,
        ActionType.Error,
        string.Format(Provider.ResourceProvider.GetString("melvimexActionBCCInMelvimexSignMessage_Text", true), string.Join(", ", bccEmailAddresses.Select(e => e.Contact.EmailAddress.Original))),
        blocking: true,
        resolve: delegate
        {
          LogPluginBusinessRule(businessRuleId, true, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
          // The BCC recipients captured above are removed one by one, each waited for before the
          // next.
          bccEmailAddresses.Map(e => _message.Recipients.RemoveRecipientAsync(e).Wait());
          return true;
        },
        resolveLabel: Provider.ResourceProvider.GetString("melvimexActionBCCInMelvimexSignMessageResolve_Text", true),
        forItems: bccEmailAddresses
        .Select<IMelvimexRecipient, IMelvimexViolationBase>(e => e)
        .ToList());
    }

    /// <summary>
    /// Blocks the current thread on the provider call through the thread pool. It triggers only
    /// while sending with Melvimex and the documents are not prepared.
    /// </summary>
    private void CheckMelvimexSignDocumentsPrepared()
    {
      if (_message.MelvimexMessageId == null)
      {
        return;
      }

      // The provider is queried before SendWithMelvimex is looked at, so the blocking call happens
      // even when secure sending is off.
      var areDocumentsPrepared = Task.Run(() => 
        MelvimexCore.Get<IMelvimexNestDocumentsProvider>().CheckAreSignDocumentsPrepared(_message.Account, _message.MelvimexMessageId.MessageId))
      .GetAwaiter()
      .GetResult();

      var businessRuleId = EInternalActions.SignDocumentsNotPrepared.GetDescription();

      // The action is closed when secure sending is off or the documents are ready; it has no
      // callbacks, so only a later check can close it.
      if (!_message.SendWithMelvimex || areDocumentsPrepared)
      {
        UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Blocking);
        return;
      }

      LogPluginBusinessRule(businessRuleId, true, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
      AddInternalAction(EInternalActions.SignDocumentsNotPrepared,
        ActionType.Blocking,
        string.Format(Provider.ResourceProvider.GetString("melvimexActionMelvimexSignDocumentsPrepared_Text", true)),
        blocking: true);
    }

    private void CheckNoBCCWhenForwardingOrReplying()
    {
      bool blocking = true;
      var businessRuleId = EInternalActions.BCCWhenForwarding.GetDescription();

      // Triggers for any forward or reply sent securely with at least one BCC recipient; the reply
      // text is chosen when IsReply is set.
      if ((_message.Conversation.IsForwardAll || _message.Conversation.IsForwardSingle || _message.Conversation.IsReply) && _message.SendWithMelvimex && _message.Recipients.Recipients.Any(r => r.RecipientType == RecipientType.BCC))
      {
        bool isReply = _message.Conversation.IsReply;
        LogPluginBusinessRule(businessRuleId, blocking, ActionType.Error, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
        AddInternalAction(EInternalActions.BCCWhenForwarding,
          ActionType.Error,
          isReply ? Provider.ResourceProvider.GetString("melvimexBCCWhenReplying_Text", true)
                          : Provider.ResourceProvider.GetString("melvimexBCCWhenForwarding_Text", true),
          blocking,
          resolve: delegate
          {
            // The BCC recipients are selected when the callback runs. Each removal is started by
            // an async lambda and is not awaited before the log entry and the return.
            _message.Recipients.Recipients.Where(r => r.RecipientType == RecipientType.BCC).Map(async r => await _message.Recipients.RemoveRecipientAsync(r.Contact.EmailAddress));
            LogPluginBusinessRule(businessRuleId, blocking, ActionType.Error, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
            return true;
          },
          resolveLabel: isReply ? Provider.ResourceProvider.GetString("melvimexActionBCCWhenReplying_Text", true)
                                : Provider.ResourceProvider.GetString("melvimexActionBCCWhenForwarding_Text", true),
          resolveTooltip: isReply ? Provider.ResourceProvider.GetString("melvimexActionBCCWhenReplying_Tooltip", true)
                                  : Provider.ResourceProvider.GetString("melvimexActionBCCWhenForwarding_Tooltip", true)
            );

        // While this rule is triggered, any open RequirededRecipients action is marked handled
        // without logging.
        RemoveByIdAsHandled(EInternalActions.RequirededRecipients.GetDescription());
        return;
      }

      // Untrue or unset trigger
      UntriggerBusinessRuleIfTriggered(businessRuleId, blocking, ActionType.Error);
    }

    private void CheckRecipients()
    {
      // Required addresses not yet present, compared by canonical address.
      var required = _message.Recipients.RequiredRecipients.Except(_message.Recipients.Recipients.Select(r => r.Contact.EmailAddress.Canonical)).ToList();
      // Extra recipients count only when OnlyRequired is set. Except is lazy, so Any, Contains and
      // the resolve callback each enumerate it against the recipients current at that moment.
      // Example: required {a, b} and present {b, c} give required [a] and toMany [c].
      var toMany = _message.Recipients.OnlyRequired ? _message.Recipients.Recipients.Select(r => r.Contact.EmailAddress.Canonical).Except(_message.Recipients.RequiredRecipients) : new List<string>();
      var businessRuleId = EInternalActions.RequirededRecipients.GetDescription();

      if (required.Count > 0 || toMany.Any())
      {
        // Only the extra recipients are marked as related items; the missing ones do not exist
        // yet.
        var forItems = _message.Recipients.Recipients.Where(r => toMany.Contains(r.Contact.EmailAddress.Canonical)).Cast<IMelvimexViolationBase>().ToList();
        var header = Provider.ResourceProvider.GetString("melvimexActionCustomReplyRecipientResolve_Text", true);
        var header2 = Provider.ResourceProvider.GetString("melvimexActionCustomReplyRecipientResolve_Tooltip", true);
        var header3 = Provider.ResourceProvider.GetString("melvimexActionCustomReplyRecipientIgnore_Text", true);
        var header4 = Provider.ResourceProvider.GetString("melvimexActionCustomReplyRecipientIgnore_Tooltip", true);

        LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
        AddInternalAction(EInternalActions.RequirededRecipients,
          ActionType.Information,
          Provider.ResourceProvider.GetString("melvimexActionCustomReplyRecipients_Text", true),
          blocking: true,
          null, null, null,
          delegate
          {
            // Ignoring rebuilds the message into a quote instead of editing the recipients.
            _message.RebuildIntoQuote(true);
            LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
            return true;
          },
          header3, header4,
          delegate
          {
            // Resolving starts removal of the extras without awaiting it and adds each missing
            // address.
            toMany.Map(s => _message.Recipients.RemoveRecipientAsync(new EmailAddress(s)).Forget());
            required.Map(s => _message.Recipients.AddRecipient(new EmailAddress(s), true, false));
            LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
            return true;
          },
          header, header2,
          forItems);

        return;
      }

      // Untrue or unset trigger
      UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information);
    }

    private void CheckScheduledExpiration()
    {
      // With no expiration object on the message there is nothing to check and nothing to
      // untrigger.
      if (_message?.Expiration == null)
      {
        return;
      }

      var businessRuleId = EInternalActions.IncompleteScheduledExpiration.GetDescription();

      if (_message.SendWithMelvimex && _message.Expiration.ExpirationSet && !_message.Expiration.ExpirationSetCorrectly)
      {
        LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
        AddInternalAction(EInternalActions.IncompleteScheduledExpiration,
          ActionType.Information,
          Provider.ResourceProvider.GetString("melvimexScheduledExpirationIncorrectly_Text", true),
          blocking: true,
          resolve: delegate
          {
            // Resolving resets the expiration; the next expiration change then finds the condition
            // false.
            _message.Expiration.ResetExpiration();
            LogPluginBusinessRule(businessRuleId, true, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
            return true;
          },
          resolveLabel: Provider.ResourceProvider.GetString("melvimexActionCustomExpirationResolve_Text", true),
          resolveTooltip: Provider.ResourceProvider.GetString("melvimexActionCustomExpirationResolve_Tooltip", true));
        return;
      }

      // Untrue or unset trigger
      if (!_message.SendWithMelvimex || !_message.Expiration.ExpirationSet || _message.Expiration.ExpirationSetCorrectly)
      {
        UntriggerBusinessRuleIfTriggered(businessRuleId, true, ActionType.Information);
        return;
      }

    }

    private void CheckSubject()
    {
      var businessRuleId = EInternalActions.ChangedReplySubject.GetDescription();
      // Triggers on a reply whose body has been set and whose conversation subject differs from
      // the original subject; this is non-blocking.
      if (_message.Conversation.IsReply && _message.Bodies.BodyHasBeenSet && _message.Bodies.OriginalSubject != _message.Conversation.Subject)
      {
        var header = Provider.ResourceProvider.GetString("melvimexActionReplySubjectChangeResolve_Text", true);
        var header2 = Provider.ResourceProvider.GetString("melvimexActionReplySubjectChangeResolve_Tooltip", true);
        var header3 = Provider.ResourceProvider.GetString("melvimexActionReplySubjectChangeIgnore_Text", true);
        var header4 = Provider.ResourceProvider.GetString("melvimexActionReplySubjectChangeIgnore_Tooltip", true);

        LogPluginBusinessRule(businessRuleId, false, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
        AddInternalAction(EInternalActions.ChangedReplySubject,
          ActionType.Information,
          Provider.ResourceProvider.GetString("melvimexActionReplySubjectChange_Text", true),
          false,
          null, null, null,
          delegate
          {
            LogPluginBusinessRule(businessRuleId, false, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
            return true;
          },
          header3, header4,
          delegate
          {
            // Resolving rebuilds the message into a quote; ignoring only logs the dismissal.
            _message.RebuildIntoQuote(true);
            LogPluginBusinessRule(businessRuleId, false, ActionType.Information, BusinessRuleViolationChanged.EViolationChangeType.RESOLVED);
            return true;
          },
          header, header2);
        return;
      }

      // Untrue or unset trigger
      UntriggerBusinessRuleIfTriggered(businessRuleId, false, ActionType.Information);
    }

    private void CheckSuspendedRecipients()
    {
      var businessRuleId = EInternalActions.SuspendedRecipients.GetDescription();
      if (_message.Conversation.IsReply && _message.Conversation.IncomingMessage != null)
      {
        // A participant counts as suspended only when Active is false; a null Active counts as
        // active.
        if (_message.Conversation.IncomingMessage.Conversation.Participants.Any(p => !(p.Active ?? true)))
        {
          var participants = _message.Conversation.IncomingMessage.Conversation.Participants.Where(p => !(p.Active ?? true))
            .Select(p => new EmailAddress(p.Email)).ToList();
          // Only current recipients that match a suspended participant by EmailAddress equality
          // are listed.
          var recipients = _message.Recipients.Recipients.Where(r => participants.Contains(r.Contact.EmailAddress)).ToList();
          var forItems = recipients.Cast<IMelvimexViolationBase>().ToList();
          var header2 =
            string.Format(
              Provider.ResourceProvider.GetString("melvimexActionCustomSuspendedRecipientIgnore_Tooltip", true),
              string.Join(", ", recipients.Select(r => r.Contact.EmailAddress.Original)));

          LogPluginBusinessRule(businessRuleId, false, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED);
          // Non-blocking, with level Blocking and only an ignore callback whose tooltip lists the
          // matched recipients.
          AddInternalAction(EInternalActions.SuspendedRecipients,
            ActionType.Blocking,
            Provider.ResourceProvider.GetString("melvimexActionCustomSuspendedRecipients_Text", true),
            false,
            null, null, null,
            delegate
            {
              LogPluginBusinessRule(businessRuleId, false, ActionType.Blocking, BusinessRuleViolationChanged.EViolationChangeType.DISMISSED);
              return true;
            },
            null,
            header2,
            null, null, null,
            forItems);
          return;
        }
      }

      // Untrue or unset trigger
      UntriggerBusinessRuleIfTriggered(businessRuleId, false, ActionType.Blocking);
    }

    private void CheckValidations()
    {
      try
      {
        // While an action is in progress the request is only recorded; the finally block below
        // still runs on this early return.
        if (_inAction)
        {
          _checkViolation = true;
          return;
        }

        // Runs the server results through the preprocessing, then creates or merges one action per
        // remaining violation. The id list may contain null or empty entries from builders that
        // created nothing.
        var ids = PreProcessViolations(_message.Validation.SecurityComplianceResults)
            .Select(AddViolationByType).ToList();

        // Server actions whose id did not come back in this run are marked handled indirectly;
        // internal actions are left to their own checks.
        Actions.Where(a => !a.Value.Internal && !ids.Contains(a.Key)).Map(x =>
        {
          // SilentHandling as the user handled with the issue himself
          x.Value.IndirectHandled();
        });

        // AutoResolve actions whose parent rule is gone are closed, but only when there are server
        // results; a null or empty result list leaves them as they are.
        if (_message.Validation.SecurityComplianceResults?.Count > 0)
        {
          Actions
            .Where(a => a.Value.ActionType == ActionType.AutoResolve && !a.Value.Handled && !ids.Contains(a.Value.ParentActionId))
            .Map(x => x.Value.IndirectHandled());
        }

        var idsToIgnoreForAnalytics = _message.Validation.UntriggeredValidationResults.Select(v => v.BusinessRuleId).ToList();
        // Actions for rules the validation reports as untriggered are flagged, which lets
        // LogPluginBusinessRule record them again if they trigger later.
        foreach (var action in Actions.Where(a => idsToIgnoreForAnalytics.Contains(a.Value.Id)))
        {
          action.Value.ActionShouldBeIgnoredForAnalytics = true;
        }

        _checkViolation = false;

        // Check whether an action was added after the message was reset. If an action was added the message needs to be rebuild when pressing Ok.
        var actionsAdded = ids.Any() || _previouslyCheckedValidationCount > 0;
        _previouslyCheckedValidationCount = ids.Count;

        if (actionsAdded)
        {
          // Indicate that we are done.
          OnPropertyChanged(EPropertyChanged.Actions);
        }
      }
      catch (Exception exc)
      {
        // Failures are logged, not rethrown, so a property change never throws from here.
        _melvimexLogReporter.LogException(exc, account: _message?.Account);
      }
      finally
      {
        // Runs on every exit, including the deferred return and a failed run, so IsValidated
        // becomes true in each case.
        _message.Validation.IsValidated = true;
        _melvimexLogReporter.LogMessage($"Message with id {_message.MelvimexMessageId} is validated", ELogLevel.Info);
      }
    }

    /// <summary>
    /// Combines violations that have the same reference id.
    /// </summary>
    private IEnumerable<Violation> CombineViolationsWithSameId(IEnumerable<Violation> violations)
    {
      // Merges violations with the same rule id into the first of the group, taking the distinct
      // union of recipients and files. For example recipients [a] and [a, b] give [a, b]. Other
      // fields of the later violations are dropped, and the first violation object itself is
      // changed.
      return violations.GroupBy(c => c.BusinessRuleId)
        .Select(cs =>
        {
          var first = cs.First();
          first.Recipients = cs.SelectMany(x => x.Recipients).Distinct().ToList();
          first.Files = cs.SelectMany(x => x.Files).Distinct().ToList();

          return first;
        });
    }

    /// <summary>
    /// Consolidates violations that would overlap in the message.
    /// </summary>
    private IEnumerable<Violation> ConsolidateViolations(IEnumerable<Violation> violations)
    {
      // Takes the last ':'-separated segment of every rule id containing "correspondenceclass",
      // for example "correspondenceclass:X" gives "X".
      var ignorableWordlists = violations
        .Where(v => v.BusinessRuleId.Contains("correspondenceclass"))
        .Select(s => s.BusinessRuleId.Split(':').Last())
        .ToSet();

      // Every recipient named by a ValidRecipient violation counts as trusted for the filters
      // below.
      var trustedRecipients = violations
        .Where(v => v.ViolationType == EViolationType.ValidRecipient)
        .SelectMany(v => v.Recipients)
        .ToSet();

      // The chain is lazy and is only enumerated by the ToList in CheckValidations. An
      // UnsecuredRecipient violation with no recipients passes the All test trivially and is
      // dropped. A wordlist id such as "wordlist:X" is dropped when "X" is one of the ignorable
      // segments.
      return violations
        // If the message needs to be send with Melvimex, other violations regarding Melvimex are not interesting
        .WhereNot(v => v.ViolationType == EViolationType.UnsecuredRecipient && _message.SendWithMelvimex)
        // If the recipient is trusted, other violations regarding Melvimex are not interesting
        .WhereNot(v => v.ViolationType == EViolationType.UnsecuredRecipient && v.Recipients.All(r => trustedRecipients.Contains(r)))
        // Wordlists that have a correspondenceclass take the highest priority, ignore other wordlists
        .WhereNot(v => v.BusinessRuleId.Contains("wordlist") && v.BusinessRuleId.Split(':').Intersect(ignorableWordlists).Any())
        // Remove all trusted recipients from the unsecured recipients list
        .Select(v => { if (v.ViolationType == EViolationType.UnsecuredRecipient) { v.Recipients = v.Recipients.Except(trustedRecipients).ToList(); } return v; });
    }

    private void EndAction(bool x)
    {
      // The flag is cleared before the deferred check runs; otherwise CheckValidations would just
      // defer again.
      _inAction = false;

      if (_checkViolation)
      {
        CheckValidations();
      }
    }

    private bool IdActionCanBeHandled(string id)
    {
      // True only for an existing action that is not yet handled, which is the precondition for
      // silent handling and for untriggering.
      return Actions.ContainsKey(id) && !Actions[id].Handled;
    }

    /// <summary>
    /// Checks whether a violation is blocking or not.
    /// </summary>
    private bool IsBlocking(Violation violation)
    {
      // Only ShowStopper decides this; the violation level does not.
      return violation.ShowStopper;
    }

    private void LogBackendBusinessRule(Violation violation, BusinessRuleViolationChanged.EViolationChangeType changeType)
    {
      try
      {
        // Builds a backend-type analytics event from the violation's own fields and queues it with
        // a context built from the current actions, account and message; any failure is only
        // logged.
        var data = EventCreator.CreateBusinessRuleViolationChangedEvent(
          showStopper: violation.ShowStopper,
          businessRuleId: violation.BusinessRuleId,
          businessRuleType: BusinessRuleViolationChanged.EBusinessRuleType.Backend,
          violationLevel: violation.ViolationLevel,
          changeType: changeType,
          violationType: violation.ViolationType
        );

        var context = new ContextBusinessRuleViolationChanged()
        {
          BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(_message.Validations.ActionList),
          DelegationContext = CoreContextCreator.CreateDelegationContext(_message.Account),
          ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(_message),
          ZofpInstanceContextClient = CoreContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId),
        };

        // The null-conditional skips logging when no analytics logger is registered.
        MelvimexCore.Get<Melvimex.Extensions.Analytics.IAnalyticsLogger>()?.LogAnalyticsEventInQueue(data, data.GetSchema(), context, accountId: _message?.Account?.AccountId);
      }
      catch (Exception ex)
      {
        _melvimexLogReporter.LogException(ex, account: _message?.Account);
      }
    }

    private void LogPluginBusinessRule(string businessRuleId, bool blocking, ActionType violationLevel, BusinessRuleViolationChanged.EViolationChangeType changeType)
    {
      // Goes through ActionList and so through Actions; for a highly confidential message this is
      // always false, so every event is tracked.
      var validationActionAvailable = _message.Validations.ActionList.Any(a => a.Id == businessRuleId);

      // When a new businessRule gets triggered it should be tracked even if, previously it was already available
      var track = true;
      // A TRIGGERED event for an action that already exists is suppressed unless that action was
      // flagged for analytics ignore. Example: a rule still open is not logged twice, but one
      // untriggered earlier is logged again; other change types are always logged.
      if (validationActionAvailable && changeType == BusinessRuleViolationChanged.EViolationChangeType.TRIGGERED)
      {
        if (!(_message.Validations.ActionList.FirstOrDefault(a => a.Id == businessRuleId)?.ActionShouldBeIgnoredForAnalytics ?? false))
        {
          track = false;
        }
      }

      if (track)
      {
        try
        {

          // Plugin rules carry no violation type, so the default value is sent.
          var data = EventCreator.CreateBusinessRuleViolationChangedEvent(
            showStopper: blocking,
            businessRuleId: businessRuleId,
            businessRuleType: BusinessRuleViolationChanged.EBusinessRuleType.Plugin,
            violationLevel: violationLevel,
            changeType: changeType,
            violationType: default
          );

          var context = new ContextBusinessRuleViolationChanged()
          {
            BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(_message.Validations.ActionList),
            DelegationContext = CoreContextCreator.CreateDelegationContext(_message.Account),
            ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(_message),
            ZofpInstanceContextClient = CoreContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId),
          };

          MelvimexCore.Get<Melvimex.Extensions.Analytics.IAnalyticsLogger>()?.LogAnalyticsEventInQueue(data, data.GetSchema(), context, accountId: _message?.Account?.AccountId);
        }
        catch (Exception ex)
        {
          _melvimexLogReporter.LogException(ex, account: _message?.Account);
        }
      }
    }

    /// <summary>
    /// Each property change re-runs only the checks that depend on it. The full server validation
    /// runs on Subject when Melvimex was not enabled automatically, and on SendWithMelvimex unless
    /// CanSkipCheckValidations allows skipping.
    /// </summary>
    private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.ChangedProperty)
      {
        case EPropertyChanged.Reset:
          // A reset drops every action and raises Actions once.
          Clear();
          break;
        case EPropertyChanged.InvalidRecipient:
          CheckRecipients();
          CheckSuspendedRecipients();
          CheckAutoFilledRecipients();
          CheckInvalidRecipients();
          break;
        // A conversation change runs most recipient and subject checks, because reply, forward and
        // BCC state may all have changed.
        case EPropertyChanged.Conversation:
          CheckRecipients();
          CheckSuspendedRecipients();
          CheckAutoFilledRecipients();
          CheckSubject();
          CheckInvalidRecipients();
          CheckNoBCCWhenForwardingOrReplying();
          CheckBccInMelvimexSign();
          break;
        case EPropertyChanged.Recipients:
          CheckSuspendedRecipients();
          break;
        case EPropertyChanged.Subject:
          CheckInvalidRecipients();
          CheckBccInMelvimexSign();
          CheckNoBCCWhenForwardingOrReplying();
          CheckDeliveryTime();
          CheckSubject();
          // On a subject change the client checks run first, and the server validation runs only
          // when secure sending was not switched on automatically.
          if (_message?.MelvimexEnabledAutomatically == false)
          {
            CheckValidations();
          }
          break;
        case EPropertyChanged.Bodies:
          CheckSubject();
          break;
        case EPropertyChanged.SendWithMelvimex:
          // Switching secure sending rebuilds the server actions unless the current results
          // already allow skipping.
          if (!CanSkipCheckValidations())
          {
            CheckValidations();
          }
          break;
        case EPropertyChanged.Conversation_IsForwardingMessage:
          CheckForwardValidation();
          CheckNoBCCWhenForwardingOrReplying();
          break;
        case EPropertyChanged.Expiration_ExpirationSet:
        case EPropertyChanged.ExpirationDate:
          CheckScheduledExpiration();
          break;
        case EPropertyChanged.DeferredDeliveryTimeSet:
        {
          CheckDeliveryTime();
          break;
        }
        case EPropertyChanged.MelvimexFileEncrypting:
          // Sign-document readiness is re-checked when file encryption changes.
          CheckMelvimexSignDocumentsPrepared();
          break;
        case EPropertyChanged.TrustedDomainChanged:
          HandleTrustedDomainsRule();
          break;
      }
    }

    /// <summary>
    /// Checks whether the validate methods can be skipped.
    /// </summary>
    private bool CanSkipCheckValidations()
    {
      // Skipping needs all four: sending turned on automatically, a finished validation, no
      // human-error findings, and no server violation other than unsecured recipients. If any one
      // fails, the full check runs.
      return (_message?.MelvimexEnabledAutomatically ?? false)
        && _message.Validation.IsValidated
        && !_message.Validation.HumanErrorDetectionResults.Any()
        && !_message.Validation.SecurityComplianceResults.Any(x => x.ViolationType != EViolationType.UnsecuredRecipient);
    }

    /// <summary>
    /// Applies functions upon the Violations returned by the Security Compliance.
    /// </summary>
    private IEnumerable<Violation> PreProcessViolations(IEnumerable<Violation> violations)
    {
      // Merging comes first, so consolidation sees the combined recipient and file lists of each
      // rule.
      return violations
        .Transform(CombineViolationsWithSameId)
        .Transform(ConsolidateViolations);
    }

    private void SetHandled(string id, bool isHandled)
    {
      // Handled and the analytics-ignore flag move together, so a rule closed here is logged again
      // if it triggers again, and a reopened one is not logged twice.
      Actions[id].Handled = isHandled;
      Actions[id].ActionShouldBeIgnoredForAnalytics = isHandled;
    }

    private bool RemoveByIdAsHandled(string id)
    {
      // Silent handling
      if (IdActionCanBeHandled(id))
      {
        // Closes the action without logging, raises Actions and returns true; an action that is
        // missing or already handled returns false.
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
    /// Maps server levels to action types: Warn becomes Blocking, Error becomes Error, and Info or
    /// any other value becomes Information.
    /// </summary>
    private ActionType TranslateViolationLevel(EViolationLevel level)
    {
      switch (level)
      {
        case EViolationLevel.Info:
          return ActionType.Information;
        case EViolationLevel.Warn:
          return ActionType.Blocking;
        case EViolationLevel.Error:
          return ActionType.Error;
        default:
          return ActionType.Information;
      }
    }

    private void UntriggerBusinessRuleIfTriggered(string businessRuleId, bool blocking, ActionType actionType, BusinessRuleViolationChanged.EViolationChangeType violationChangeType = BusinessRuleViolationChanged.EViolationChangeType.AUTORESOLVED)
    {
      // Only an open action is closed, logged by default as AUTORESOLVED, so repeated calls for a
      // cleared condition log nothing further.
      if (IdActionCanBeHandled(businessRuleId))
      {
        LogPluginBusinessRule(businessRuleId, blocking, actionType, violationChangeType);
        SetHandled(businessRuleId, true);
      }
    }

    /// <summary>
    /// Hide a business rule for the user to see. Theoretically this event happens only once. <br/>
    /// But if it the rule should be hidden, but is not, it will hide the business rule.
    /// </summary>
    private void HideBusinessRule(string businessRuleId)
    {
      // Does nothing when the rule has no action; otherwise it closes an open action through
      // SetHandled.
      if (!Actions.ContainsKey(businessRuleId))
      {
        return;
      }
      if (!Actions[businessRuleId].Handled)
      {
        SetHandled(businessRuleId, true);
      }
    }

    /// <summary>
    /// Show a business rule for the user to see. Theoretically this event happens only once. <br/>
    /// But if it the rule should be shown, but is not, it will show the business rule.
    /// </summary>
    private void ShowBusinessRule(string businessRuleId)
    {
      if (!Actions.ContainsKey(businessRuleId))
      {
        return;
      }
      // Reopens the rule only when it was handled in Ignore mode; an action handled any other way
      // stays closed.
      if (Actions[businessRuleId].Handled && Actions[businessRuleId].HandledMode == HandledMode.Ignore)
      {
        SetHandled(businessRuleId, false);
      }
    }
  }
}
