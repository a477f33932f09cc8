/*
 * A WPF view-model that mirrors one draft email message into change-notifying properties and
 * observable collections for binding. Assigning Message detaches handlers from the previous
 * message and its account, attaches them to the new one, and passes UpdateAll to OnUIThread to
 * rebuild every derived value. After that, each message property-change event is routed to the
 * narrower Update methods it affects. Account login changes and account-store changes go through
 * HandleAccountUpdates. Several setters (Enabled and the expiration ones) write back into the
 * message. Wrapper collections are reconciled by UpdateCollection, which keeps wrappers for items
 * still present and disposes those it removes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DateTimeExtensions;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Core.Config;
using Melvimex.Core.Time;
using Melvimex.Core.Time.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Localization.Provider;
using Melvimex.Messages;
using Melvimex.Recipients;
using Melvimex.Communication.Api.Models;
using Melvimex.Conversations;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class MelvimexDraftWrapper : NotifyImpl
    {
        private bool _anyViolationsEver = false;
        private int _attachmentCount;
        private bool _canChange2FA;
        private bool _canAddAttachmentViaMelvimex;
        private bool _canChangeEnabled;
        private bool _canDismissAllViolations;
        private bool _canDismissSomeViolation;
        private bool _displayDraftBarIcons;
        private bool _enabled;
        private ExpirationMethod? _expirationMethod;
        private bool _expirationSet;
        private bool _failedUploads;
        private int _filesUploadedCount;
        private bool _isReply;
        private bool _isSending;
        private bool _isSent;
        private bool _isSentOrSending;
        private bool _isSentOrSendingWithoutMelvimex;
        /// <summary>
        /// The wrapped draft; every derived property and collection is recomputed from it, and the
        /// setter moves event subscriptions between instances.
        /// </summary>
        private IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// True only while UpdateAll runs, so the Enabled setter just records the message's value
        /// instead of calling QuoteToForward or ToggleMelvimex on it.
        /// </summary>
        private bool _noActions;
        private bool _notMelvimexAccount;
        private bool _problemWith2FA;
        private int _recipientCount;
        private bool _secureSendingTurnedOffManually;
        /// <summary>
        /// Starts true because no message is attached until the Message setter runs; UpdateEnabled
        /// keeps it equal to Message == null afterwards.
        /// </summary>
        private bool _noMessage = true;
        private TimeConstructType? _timeConstruct;
        private double? _timeValue;
        private int _totalFilesAttachedCount;
        private double _totalProgress;
        /// <summary>
        /// Fraction of total bytes already uploaded when progress tracking (re)started;
        /// TotalProgress is rescaled so this point reads as 0.
        /// </summary>
        private double _totalProgressStart;
        private bool _unsecureForwardingEnabled;
        /// <summary>
        /// Re-entrancy guard for the Enabled setter, held while the message is being toggled so a
        /// nested set of Enabled is ignored.
        /// </summary>
        private bool _updating;
        private bool _uploadingInProgress;
        /// <summary>
        /// Processed byte total at the previous speed sample; UpdateTotalProgress differences
        /// against it to get bytes per second.
        /// </summary>
        private double _uploadReferenceSize;
        private DateTime _uploadReferenceTime;
        private bool _verificationEnabled;
        private ActionType _violationLevel;
        /// <summary>
        /// Set by the Message setter when a different instance is assigned and cleared at the end
        /// of UpdateAll, so the Enabled setter does not flag a turn-off during that first sync as
        /// manual.
        /// </summary>
        private bool _isNewMessage;

        /// <summary>
        /// False when there is no message or no expiration object.
        /// </summary>
        public bool AdminPolicyIsSet => Message?.Expiration?.AdminPolicyIsSet ?? false;

        public bool AnyViolationsEver
        {
            get { return _anyViolationsEver; }
            set
            {
                if (_anyViolationsEver != value)
                {
                    _anyViolationsEver = value;
                    OnPropertyChanged(nameof(AnyViolationsEver));
                }
            }
        }

        public int AttachmentCount
        {
            get { return _attachmentCount; }
            set
            {
                if (_attachmentCount != value)
                {
                    _attachmentCount = value;
                    OnPropertyChanged(nameof(AttachmentCount));
                }
            }
        }

        /// <summary>
        /// Builds a fresh snapshot filtered from Recipients on every read; nothing in this class
        /// raises a change notification for it, so bindings must re-read it themselves.
        /// </summary>
        public ObservableCollection<MelvimexRecipientWrapper> BccRecipients => new ObservableCollection<MelvimexRecipientWrapper>(Recipients.Where(r => r.Item.RecipientType == RecipientType.BCC));

        public bool CanChange2FA
        {
            get
            {
                return _canChange2FA;
            }
            set
            {
                if (_canChange2FA != value)
                {
                    _canChange2FA = value;
                    OnPropertyChanged(nameof(CanChange2FA));
                }
            }
        }

        public bool CanChangeEnabled
        {
            get { return _canChangeEnabled; }
            set
            {
                if (_canChangeEnabled != value)
                {
                    _canChangeEnabled = value;
                    OnPropertyChanged(nameof(CanChangeEnabled));
                }
            }
        }

        public bool CanDismissAllViolations
        {
            get { return _canDismissAllViolations; }
            set
            {
                if (_canDismissAllViolations != value)
                {
                    _canDismissAllViolations = value;
                    OnPropertyChanged(nameof(CanDismissAllViolations));
                }
            }
        }

        public bool CanDismissSomeViolation
        {
            get { return _canDismissSomeViolation; }
            set
            {
                if (_canDismissSomeViolation != value)
                {
                    _canDismissSomeViolation = value;
                    OnPropertyChanged(nameof(CanDismissSomeViolation));
                }
            }
        }

        public bool CanAddAttachmentViaMelvimex
        {
            get { return _canAddAttachmentViaMelvimex; }
            set
            {
                if (_canAddAttachmentViaMelvimex != value)
                {
                    _canAddAttachmentViaMelvimex = value;
                    OnPropertyChanged(nameof(CanAddAttachmentViaMelvimex));
                }
            }
        }

        public ObservableCollection<MelvimexRecipientWrapper> CcRecipients => new ObservableCollection<MelvimexRecipientWrapper>(Recipients.Where(r => r.Item.RecipientType == RecipientType.CC));

        /// <summary>
        /// Reads the current PendingViolations wrappers; UpdateViolations raises the notification
        /// for it after each reconcile.
        /// </summary>
        public bool ContainsAccessRightViolation => PendingViolations.Any(v => v.Item.ViolationType == EViolationType.AccessRight);

        public bool DisplayDraftBarIcons
        {
            get
            {
                return _displayDraftBarIcons;
            }
            set
            {
                if (_displayDraftBarIcons != value)
                {
                    _displayDraftBarIcons = value;
                    OnPropertyChanged(nameof(DisplayDraftBarIcons));
                }
            }
        }

        /// <summary>
        /// Requires all six conditions; a null message or a null account makes it false. Its
        /// notification is raised from the Message setter and when the message's sending account
        /// changes.
        /// </summary>
        public bool DisplayMelvimexSignIcon
        {
            get
            {
                return Message != null &&
                    Message.Account?.IsLoggedIn == true &&
                    SystemConfigurationFacade.CurrentValue.EnableMelvimexSign &&
                    !Message.IsSavedAsDraft &&
                    !Message.IsInlineResponse &&
                    !HideSendViaMelvimexOptions;
            }
        }

        /// <summary>
        /// Mirrors whether the draft is sent through Melvimex, and setting it outside UpdateAll
        /// also changes the message.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                try
                {
                    // A set is ignored when the value is unchanged, when a toggle is already in
                    // progress, or when no message is attached.
                    if (_enabled != value && !_updating && Message != null)
                    {
                        _updating = true;
                        // Stored first so that, with _noActions set, the requested value is simply
                        // kept.
                        _enabled = value;
                        if (_noActions == false)
                        {
                            MelvimexCore.Get<ILogger>().LogMessage($"IsQuoteValue is {Message.Conversation.IsQuote}");
                            // A quoted conversation is converted to a forward instead of toggled;
                            // either call's returned result replaces the requested value, so
                            // Enabled can end up different from what was set.
                            _enabled = Message.Conversation.IsQuote ? Message.QuoteToForward() : Message.ToggleMelvimex(value);
                        }
                        _updating = false;

                        // Uses the requested value, not the result stored above, to decide whether
                        // this was a turn-off.
                        if (value == false)
                        {
                            Message.MelvimexEnabledAutomatically = false;
                            // Only a turn-off on an already-synced message counts as manual; the
                            // message-level flag is also skipped while the toggle is blocked.
                            if (!_isNewMessage)
                            {
                                SecureSendingTurnedOffManually = true;
                                if (Message.BlockTurnMelvimexToggleOn == false)
                                {
                                    Message.SecureSendingTurnedOffManually = true;
                                }
                            }
                        }

                        OnPropertyChanged(nameof(Enabled));
                        OnPropertyChanged(nameof(MelvimexActiveStatus));
                        OnPropertyChanged(nameof(EnabledOrViolationActive));
                    }
                }
                catch (Exception e)
                {
                    // Releases the guard so later sets are not ignored forever; the exception is
                    // logged as a warning and not rethrown.
                    _updating = false;
                    MelvimexCore.Get<ILogger>().LogException(e, elogLevel: Common.Types.ELogLevel.Warn, account: Message?.Account);
                }
            }
        }

        /// <summary>
        /// Tooltip text for the expiration control, built from the wrapper's mirrored expiration
        /// fields.
        /// </summary>
        public string ExpirationMessage
        {
            get
            {
                // A relative duration is shown only when expiration is set, valid and has a time
                // unit; otherwise the fallback below picks between the no-time-value and default
                // texts.
                if (ExpirationSet && ExpirationSetCorrectly)
                {
                    if (TimeConstruct != null)
                    {
                        // TimeValue combined with TimeConstruct gives an absolute date, which is
                        // rendered as natural text relative to now and substituted into the
                        // {{duration}} placeholder.
                        var expirationDate = ETimeConstructHelper.ToDateOffset(TimeValue, TimeConstruct).Value;
                        var timeTillExpirationDate = DateTime.Now.ToNaturalText(expirationDate.DateTime);

                        // Any method other than Deletion, including null, uses the revoke wording.
                        return ExpirationMethod == Messages.ExpirationMethod.Deletion ?
                            ResourceProvider.GetString("melvimexDraftPaneExpiration_TimeTillDeletionTooltip").Replace("{{duration}}", timeTillExpirationDate) :
                            ResourceProvider.GetString("melvimexDraftPaneExpiration_TimeTillRevokeTooltip").Replace("{{duration}}", timeTillExpirationDate);
                    }
                }

                return ExpirationSet ?
                    ResourceProvider.GetString("melvimexDraftPaneExpiration_NoTimeValueTooltip") :
                    ResourceProvider.GetString("melvimexDraftPaneExpiration_DefaultTooltip");
            }
        }

        public ExpirationMethod? ExpirationMethod
        {
            get
            {
                return _expirationMethod;
            }
            set
            {
                // Each expiration setter stores the value, pushes it into Message.Expiration when
                // one exists, then notifies; this is how UI edits reach the message.
                if (value != _expirationMethod)
                {
                    _expirationMethod = value;
                    if (Message?.Expiration != null)
                    {
                        Message.Expiration.SetExpirationMethod(value);
                    }
                    OnPropertyChanged(nameof(ExpirationMethod));
                }
            }
        }

        public bool ExpirationSet
        {
            get { return _expirationSet; }
            set
            {
                if (_expirationSet != value)
                {
                    _expirationSet = value;
                    if (Message?.Expiration != null)
                    {
                        Message.Expiration.SetExpirationSet(value);
                    }
                    OnPropertyChanged(nameof(ExpirationSet));
                }
            }
        }

        /// <summary>
        /// False when there is no message or no expiration object.
        /// </summary>
        public bool ExpirationSetCorrectly => Message?.Expiration is not null && Message.Expiration.ExpirationSetCorrectly;

        /// <summary>
        /// Only false when an expiration exists, is set, and is not set correctly; a missing or
        /// unset expiration counts as fine.
        /// </summary>
        public bool ExpirationSetCorrectlyOrNotSet => Message?.Expiration is null || !Message.Expiration.ExpirationSet || Message.Expiration.ExpirationSetCorrectly;

        public bool FailedUploads
        {
            get { return _failedUploads; }
            set
            {
                if (_failedUploads != value)
                {
                    _failedUploads = value;
                    OnPropertyChanged(nameof(FailedUploads));
                }
            }
        }

        public int FilesUploadedCount
        {
            get { return _filesUploadedCount; }
            set
            {
                if (_filesUploadedCount != value)
                {
                    _filesUploadedCount = value;
                    OnPropertyChanged(nameof(FilesUploadedCount));
                }
            }
        }

        /// <summary>
        /// Reconciled by UpdateFiles; each wrapper here reports progress back through
        /// OnUpdateTotalProgress.
        /// </summary>
        public ObservableCollection<MelvimexFileWrapper> Files { get; } = new ObservableCollection<MelvimexFileWrapper>();

        /// <summary>
        /// Same unhandled actions as PendingViolations, except that warnings are dropped when any
        /// error or blocking action exists.
        /// </summary>
        public ObservableCollection<WrapperBase<MelvimexValidationAction>> FilteredPendingViolations { get; } = new ObservableCollection<WrapperBase<MelvimexValidationAction>>();

        public bool IsReply
        {
            get { return _isReply; }
            set
            {
                if (_isReply != value)
                {
                    _isReply = value;
                    OnPropertiesChanged(nameof(IsReply));
                }
            }
        }

        public bool IsSending
        {
            get { return _isSending; }
            set
            {
                if (_isSending != value)
                {
                    _isSending = value;
                    OnPropertyChanged(nameof(IsSending));
                }
            }
        }

        public bool IsSent
        {
            get { return _isSent; }
            set
            {
                if (_isSent != value)
                {
                    _isSent = value;
                    OnPropertyChanged(nameof(IsSent));
                }
            }
        }

        public bool IsSentOrSending
        {
            get
            {
                return _isSentOrSending;
            }
            set
            {
                if (_isSentOrSending != value)
                {
                    _isSentOrSending = value;
                    OnPropertyChanged(nameof(IsSentOrSending));
                }
            }
        }

        public bool IsSentOrSendingWithoutMelvimex
        {
            get { return _isSentOrSendingWithoutMelvimex; }
            set
            {
                if (_isSentOrSendingWithoutMelvimex != value)
                {
                    _isSentOrSendingWithoutMelvimex = value;
                    OnPropertyChanged(nameof(IsSentOrSendingWithoutMelvimex));
                }
            }
        }

        public IMelvimexMessageOutlookEmail Message
        {
            get { return _message; }
            set
            {
                // The assignment inside the condition records whether a different instance
                // arrived; re-assigning the same instance skips resubscription but still runs the
                // full refresh below.
                if (_isNewMessage = !object.ReferenceEquals(_message, value))
                {
                    if (_message != null)
                    {
                        // Handlers are removed from the outgoing message and its account so its
                        // later events no longer update this wrapper.
                        _message.PropertyChangedWeak -= Message_PropertyChanged;
                        if (_message.Account != null)
                        {
                            _message.Account.PropertyChanged -= Account_PropertyChanged;
                            // The account-store handler is attached and detached only together
                            // with the account handler, so a message without an account gets
                            // neither.
                            MelvimexCore.Get<IAccountStore>().CollectionChanged -= OnAccountStoreCollectionChanged;
                        }
                    }

                    _message = value;
                    if (_message != null)
                    {
                        _message.PropertyChangedWeak += Message_PropertyChanged;
                        if (_message.Account != null)
                        {
                            _message.Account.PropertyChanged += Account_PropertyChanged;
                            MelvimexCore.Get<IAccountStore>().CollectionChanged += OnAccountStoreCollectionChanged;
                        }
                    }
                }

                // Rebuilds every derived value for the new message; icon visibility and the
                // sign-icon notification follow.
                OnUIThread(UpdateAll);
                SetDisplayBarDraftIcons();
                OnPropertyChanged(nameof(DisplayMelvimexSignIcon));
            }
        }

        public bool NoMessage
        {
            get { return _noMessage; }
            set
            {
                if (_noMessage != value)
                {
                    _noMessage = value;
                    OnPropertiesChanged(nameof(NoMessage));
                }
            }
        }

        public bool NotMelvimexAccount
        {
            get
            {
                return _notMelvimexAccount;
            }
            set
            {
                if (_notMelvimexAccount != value)
                {
                    _notMelvimexAccount = value;
                    OnPropertiesChanged(nameof(NotMelvimexAccount));
                }
            }
        }

        public ObservableCollection<WrapperBase<MelvimexHumanErrorAction>> PendingHumanErrorDetections { get; } = new ObservableCollection<WrapperBase<MelvimexHumanErrorAction>>();

        public bool ProblemWith2FA
        {
            get { return _problemWith2FA; }
            set
            {
                if (_problemWith2FA != value)
                {
                    _problemWith2FA = value;
                    OnPropertyChanged(nameof(ProblemWith2FA));
                }
            }
        }

        /// <summary>
        /// Wrappers for validation actions not yet handled, reconciled in UpdateViolations.
        /// </summary>
        public ObservableCollection<WrapperBase<MelvimexValidationAction>> PendingViolations { get; } = new ObservableCollection<WrapperBase<MelvimexValidationAction>>();

        public ObservableCollection<MelvimexRecipientWrapper> Recipients { get; } = new ObservableCollection<MelvimexRecipientWrapper>();

        public int RecipientCount
        {
            get { return _recipientCount; }
            set
            {
                if (_recipientCount != value)
                {
                    _recipientCount = value;
                    OnPropertyChanged(nameof(RecipientCount));
                    // The status text depends on confidential recipients, so it is re-announced on
                    // count changes only when highly confidential domains are configured.
                    if (!string.IsNullOrWhiteSpace(SystemConfigurationFacade.CurrentValue.HighlyConfidentialDomains))
                    {
                        OnPropertyChanged(nameof(MelvimexActiveStatus));
                    }
                }
            }
        }

        public bool SecureSendingTurnedOffManually
        {
            get => _secureSendingTurnedOffManually;
            set
            {
                if (value != _secureSendingTurnedOffManually)
                {
                    _secureSendingTurnedOffManually = value;
                    OnPropertyChanged(nameof(SecureSendingTurnedOffManually));
                }
            }
        }

        /// <summary>
        /// True when secure sending is on or any unhandled violation is at Error or Blocking level;
        /// both the Enabled and ViolationLevel setters raise its notification.
        /// </summary>
        public bool EnabledOrViolationActive => Enabled || ViolationLevel == ActionType.Error || ViolationLevel == ActionType.Blocking;

        /// <summary>
        /// Created in the constructor with the same dispatcher; UpdateAccount hands it the
        /// message's account.
        /// </summary>
        public MelvimexConnectionStatus Status { get; }

        public TimeConstructType? TimeConstruct
        {
            get
            {
                return _timeConstruct;
            }
            set
            {
                if (value != _timeConstruct)
                {
                    _timeConstruct = value;
                    if (Message?.Expiration != null)
                    {
                        Message.Expiration.SetTimeConstruct(value);
                    }
                    OnPropertyChanged(nameof(TimeConstruct));
                }
            }
        }

        public double? TimeValue
        {
            get
            {
                return _timeValue;
            }
            set
            {
                if (value != _timeValue)
                {
                    _timeValue = value;
                    if (Message?.Expiration != null)
                    {
                        Message.Expiration.SetTimeValue(value);
                    }
                    OnPropertyChanged(nameof(TimeValue));
                }
            }
        }

        public ObservableCollection<MelvimexRecipientWrapper> ToRecipients => new ObservableCollection<MelvimexRecipientWrapper>(Recipients.Where(r => r.Item.RecipientType == RecipientType.To));

        public int TotalFilesAttachedCount
        {
            get { return _totalFilesAttachedCount; }
            set
            {
                if (_totalFilesAttachedCount != value)
                {
                    _totalFilesAttachedCount = value;
                    OnPropertyChanged(nameof(TotalFilesAttachedCount));
                }
            }
        }

        public double TotalProgress
        {
            get
            {
                return _totalProgress;
            }
            set
            {
                // The comparison uses the raw value, so a negative input while stored progress is
                // already 0 is clamped to 0 and still raises a notification.
                if (_totalProgress != value)
                {
                    // Negative progress arises when current progress falls below the recorded
                    // start fraction; it is shown as 0.
                    _totalProgress = Math.Max(value, 0);
                    OnPropertyChanged(nameof(TotalProgress));
                }
            }
        }

        /// <summary>
        /// These three are written only by UpdateTotalProgress and announced together there.
        /// </summary>
        public int TotalUploadingCount { get; private set; }

        public double TotalUploadSpeed { get; private set; }

        public double TotalUploadTimeRemaining { get; private set; }

        public bool UnsecureForwardingEnabled
        {
            get { return _unsecureForwardingEnabled; }
            set
            {
                if (_unsecureForwardingEnabled != value)
                {
                    _unsecureForwardingEnabled = value;
                    OnPropertyChanged(nameof(UnsecureForwardingEnabled));
                }
            }
        }

        public bool UploadingInProgress
        {
            get { return _uploadingInProgress; }
            set
            {
                if (_uploadingInProgress != value)
                {
                    _uploadingInProgress = value;
                    OnPropertyChanged(nameof(UploadingInProgress));
                }
            }
        }

        public bool VerificationEnabled
        {
            get { return _verificationEnabled; }
            set
            {
                if (_verificationEnabled != value)
                {
                    _verificationEnabled = value;
                    OnPropertyChanged(nameof(VerificationEnabled));
                }
            }
        }

        /// <summary>
        /// Highest ActionType among unhandled validation actions, set by
        /// UpdateMessageViolationLevel.
        /// </summary>
        public ActionType ViolationLevel
        {
            get { return _violationLevel; }
            set
            {
                if (_violationLevel != value)
                {
                    _violationLevel = value;
                    OnPropertyChanged(nameof(ViolationLevel));
                    OnPropertyChanged(nameof(EnabledOrViolationActive));
                }
            }
        }

        public ObservableCollection<MelvimexFileWrapper> ValidatingFiles { get; } = new ObservableCollection<MelvimexFileWrapper>();

        /// <summary>
        /// Wrappers for actions that were handled by being ignored.
        /// </summary>
        public ObservableCollection<WrapperBase<MelvimexValidationAction>> DismissedViolations { get; } = new ObservableCollection<WrapperBase<MelvimexValidationAction>>();

        /// <summary>
        /// A null account yields null, which is not equal to false, so a missing account does not
        /// hide the options; only an explicitly logged-out account or DLP-only mode does.
        /// </summary>
        public bool HideSendViaMelvimexOptions => Message?.Account?.IsLoggedIn == false || SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode == true;

        public MelvimexDraftWrapper(System.Windows.Threading.Dispatcher dispatcher) : base(dispatcher)
        {
            Status = new MelvimexConnectionStatus(dispatcher);
        }

        #region Methods

        /// <summary>
        /// Disposes every non-null element and then empties the collection, through OnUIThread; any
        /// exception is logged as a warning instead of escaping.
        /// </summary>
        private void ClearCollection<W>(ObservableCollection<W> collection)
        {
            if (collection == null)
            {
                return;
            }

            OnUIThread(() =>
            {
                try
                {
                    collection.Cast<IDisposable>()
                        .Where(x => x != null)
                        .Map(c => c.Dispose());

                    collection.Clear();
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<ILogger>().LogException(e, elogLevel: Common.Types.ELogLevel.Warn, account: Message?.Account);
                }
            });
        }

        /// <summary>
        /// The local named hasWarning is true when any action is Error or Blocking; in that case
        /// Warning actions are removed. Example: [Warning, Error] gives [Error], while [Warning,
        /// Warning] is returned unchanged.
        /// </summary>
        private IEnumerable<IMelvimexValidationAction> FilterMelvimexValidationActions(IEnumerable<IMelvimexValidationAction> actions)
        {
            var hasWarning = actions.Any(a => a.ActionType == ActionType.Error || a.ActionType == ActionType.Blocking);
            return actions.Where(a => a.ActionType != ActionType.Warning || !hasWarning);
        }

        /// <summary>
        /// Routes each message change to only the Update methods that depend on it.
        /// </summary>
        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.ChangedProperty)
            {
                case EPropertyChanged.SendWithMelvimex:
                    // Reached after the message's SendWithMelvimex changes; the Enabled setter
                    // will then also call ToggleMelvimex or QuoteToForward with that value,
                    // because _noActions is false here.
                    UpdateEnabled();
                    UpdateVerificationEnabled();
                    SetDisplayBarDraftIcons();
                    break;

                case EPropertyChanged.MessageFilesContainer:
                case EPropertyChanged.MessageFilesFiles:
                    // Progress is recomputed before the file wrappers are reconciled, since it
                    // reads the message's files directly.
                    UpdateTotalProgress();
                    UpdateFiles();
                    UpdateFileStatus();
                    break;

                case EPropertyChanged.ValidationDisabledInSecureMail:
                case EPropertyChanged.ConverationNotSupported:
                    // UpdateCanChangeEnabled must come before UpdateUnsecureForwardingEnabled,
                    // which does nothing while CanChangeEnabled is false.
                    UpdateCanChangeEnabled();
                    UpdateCanChange2FA();
                    UpdateUnsecureForwardingEnabled();
                    break;

                case EPropertyChanged.MessageValidations:
                    UpdateViolations();
                    UpdateMessageViolationLevel();
                    UpdateHumanErrorDetection();
                    break;

                case EPropertyChanged.AdminPolicyUsed:
                    UpdateVerificationEnabled();
                    UpdateMessageViolationLevel();
                    break;

                case EPropertyChanged.RecipientsContainer:
                case EPropertyChanged.RecipientsRecipients:
                case EPropertyChanged.RecipientsRecipientsReset:
                    UpdateRecipients();
                    UpdateVerificationEnabled();
                    // After the local recipient state is refreshed, the change is published to
                    // other listeners through OnUIThread.
                    OnUIThread(() => MelvimexCore.Get<IMelvimexDraftMessageEventPublisher>().OnRecipientsChanged(Message));
                    break;

                case EPropertyChanged.AccountIsLoggedIn:
                    UpdateAccount();
                    break;

                case EPropertyChanged.MessageSendUseAccount:
                    UpdateAccount();
                    SetDisplayBarDraftIcons();
                    OnPropertyChanged(nameof(DisplayMelvimexSignIcon));
                    OnUIThread(() => MelvimexCore.Get<IMelvimexDraftMessageEventPublisher>().OnSendUsingAccountChanged(Message));
                    break;

                case EPropertyChanged.ValidationsList:
                case EPropertyChanged.ValidationsListResetAll:
                    UpdateViolations();
                    UpdateMessageViolationLevel();
                    UpdateHumanErrorDetection();
                    break;

                case EPropertyChanged.Sending:
                case EPropertyChanged.AdvisorySending:
                    UpdateIsSending();
                    break;

                case EPropertyChanged.Expiration:
                    UpdateScheduledExpiration();
                    break;

                case EPropertyChanged.ValidationDisabled:
                    UpdateCanChangeEnabled();
                    OnPropertyChanged(nameof(MelvimexActiveStatus));
                    break;

                default: break;
            }
            // Raised for every event, including unrouted ones, so bindings on nested message
            // members re-read them.
            OnPropertiesChanged(nameof(Message));
        }

        /// <summary>
        /// Parameterless adapter handed to file wrappers; it always runs with firstTime false, so
        /// the speed baseline is not reset.
        /// </summary>
        private void OnUpdateTotalProgress() => UpdateTotalProgress();

        private void SetDisplayBarDraftIcons()
        {
            // Icons show only when secure sending is on and the account is known to be logged in.
            DisplayDraftBarIcons = Enabled && Message?.Account?.IsLoggedIn == true;
        }

        private void UpdateAccount()
        {
            // Status receives the account only when the message has a recipients container.
            if (Message?.Recipients != null && Status != null)
            {
                Status.SetAccount(Message?.Account);
            }

            // True when there is no message, no account, or the account reports it is not valid.
            NotMelvimexAccount = Message == null || Message.Account == null || Message.Account.IsValidAccount == false;
        }

        /// <summary>
        /// Recomputes all derived state in a fixed order with _noActions set, so Enabled only
        /// mirrors the message.
        /// </summary>
        private void UpdateAll()
        {
            _noActions = true;
            try
            {
                // Enabled is refreshed first because SetDisplayBarDraftIcons and
                // UpdateVerificationEnabled read it.
                UpdateEnabled();
                UpdateAccount();
                // Must precede UpdateUnsecureForwardingEnabled at the end, which returns early
                // when CanChangeEnabled is false.
                UpdateCanChangeEnabled();
                UpdateCanChange2FA();
                UpdateCanAddAttachmentViaMelvimex();
                UpdateMessageViolationLevel();
                UpdateVerificationEnabled();
                UpdateFiles();
                UpdateFileStatus();
                UpdateRecipients();
                UpdateViolations();
                UpdateHumanErrorDetection();
                UpdateIsSending();
                UpdateScheduledExpiration();
                // Passing true records a new upload baseline, so progress and speed start from the
                // new message's current state.
                UpdateTotalProgress(true);
                UpdateUnsecureForwardingEnabled();
            }
            finally
            {
                // Cleared in finally so an exception partway through cannot leave the Enabled
                // setter permanently inert.
                _noActions = false;
                _isNewMessage = false;
            }
        }

        private void UpdateCanChange2FA()
        {
            // A null message gives false, since null is not equal to false.
            CanChange2FA = Message?.IsLocked == false;
        }
        private void UpdateCanChangeEnabled()
        {
            // Changing the toggle is allowed only when the message is not a reply, was not
            // originally a reply to sender, and is not blocked; with no message each comparison is
            // false, so this is false.
            var validToSetCanChangeEnabled
                = Message?.Conversation.IsReply == false
                  && Message?.Conversation.IsReplyToSenderOriginalValue == false
                  && Message?.BlockTurnMelvimexToggleOn == false;

            if (validToSetCanChangeEnabled != CanChangeEnabled)
            {
                CanChangeEnabled = validToSetCanChangeEnabled;
            }

            IsReply = Message?.Conversation.IsReply == true;
        }

        /// <summary>
        /// Public, so it can be called from outside; a null message counts as not blocked, because
        /// the check is != true.
        /// </summary>
        public void UpdateCanAddAttachmentViaMelvimex()
        {
            CanAddAttachmentViaMelvimex = SystemConfigurationFacade.CurrentValue.AreMelvimexAttachmentsEnabled
                && Message?.BlockTurnMelvimexToggleOn != true;
        }

        /// <summary>
        /// Reconciles a wrapper collection against source items by comparing each wrapper's Item
        /// with ==, keeping wrappers whose item is still present.
        /// </summary>
        private void UpdateCollection<T, W>(ObservableCollection<W> collection, IEnumerable<T> list, Func<T, W> wrapperer, Action finalAction = null)
            where T : MelvimexBase
            where W : WrapperBase<T>
        {
            OnUIThread(() =>
            {
                // Iterates a copied list because removing from the collection while enumerating it
                // would throw; removed wrappers are disposed.
                foreach (var wrapper in collection.ToList())
                {
                    if (!list.Any(f => f == wrapper.Item))
                    {
                        collection.Remove(wrapper);
                        wrapper.Dispose();
                    }
                }

                // New items get a wrapper appended at the end, so existing wrappers keep their
                // positions and the order can differ from the source order. A lazy source query is
                // re-evaluated on each Any call.
                foreach (var file in list.ToList())
                {
                    if (!collection.Any(w => w.Item == file))
                    {
                        var wrapper = wrapperer(file);
                        collection.Add(wrapper);
                    }
                }

                // Runs after both passes, inside the same OnUIThread call.
                finalAction?.Invoke();
            });
        }

        /// <summary>
        /// Also keeps NoMessage in step; a null message reads as not enabled.
        /// </summary>
        private void UpdateEnabled()
        {
            NoMessage = Message == null;
            var value = Message?.SendWithMelvimex ?? false;
            // Assigning only on a difference avoids entering the setter for no change.
            if (value != Enabled)
            {
                Enabled = value;
            }
        }

        private void UpdateFiles()
        {
            var list = Message?.MessageFiles?.Files;
            if (list != null)
            {
                try
                {
                    // Counts every file on the message, including ones still validating.
                    AttachmentCount = list.Count;
                    // Files are treated as validating while they carry an unhandled violation
                    // action whose Id starts with the NotReady description.
                    var notReady = EExternalActions.NotReady.GetDescription();
                    // Only wrappers in Files get the progress callback; the ValidatingFiles
                    // wrappers for the same files are separate instances without it.
                    UpdateCollection(Files, list.Cast<MelvimexFile>(), r => new MelvimexFileWrapper(r, _dispatcher) { OnProgressChanged = OnUpdateTotalProgress });
                    UpdateCollection(ValidatingFiles, list.Cast<MelvimexFile>().Where(f => f.ViolationActions.IsAny(v => v.Id.StartsWith(notReady) && v.Handled == false)), r => new MelvimexFileWrapper(r, _dispatcher));
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<ILogger>().LogException(e, elogLevel: Common.Types.ELogLevel.Warn, account: Message?.Account);
                }
            }
            else
            {
                // No files container or list means zero attachments and both wrapper collections
                // emptied.
                AttachmentCount = 0;
                ClearCollection(Files);
                ClearCollection(ValidatingFiles);
            }
        }

        /// <summary>
        /// Derives counters from the Files wrappers, so its results depend on UpdateFiles having
        /// reconciled them.
        /// </summary>
        private void UpdateFileStatus()
        {
            try
            {
                FailedUploads = Files.Any(f => f.Item.Status == EFileStatus.UploadFailedCannotRetry);
                FilesUploadedCount = Files.Count(f => f.Item.Status == EFileStatus.OnServer);
                TotalFilesAttachedCount = Files.Count;
                // Example: 3 wrappers with 2 OnServer gives FilesUploadedCount 2 and
                // TotalFilesAttachedCount 3, so uploading is true unless the message was sent or
                // is sending without Melvimex; 0 files gives false.
                UploadingInProgress = (FilesUploadedCount < TotalFilesAttachedCount && TotalFilesAttachedCount > 0) && !IsSentOrSendingWithoutMelvimex;
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e, elogLevel: Common.Types.ELogLevel.Warn, account: Message?.Account);
            }
        }

        private void UpdateHumanErrorDetection()
        {
            if (Message is null)
            {
                ClearCollection(PendingHumanErrorDetections);
            }
            else
            {
                // Only human-error actions not yet handled are shown.
                UpdateCollection(PendingHumanErrorDetections, Message.HumanErrorDetection.MelvimexHumanErrorActions.Where(a => !a.Handled).Cast<MelvimexHumanErrorAction>(), a => new WrapperBase<MelvimexHumanErrorAction>(a, _dispatcher));
            }
        }

        private void UpdateIsSending()
        {
            IsSending = Message?.IsSending ?? false;
            // The two sent-or-sending flags are split by SendWithMelvimex, so at most one of them
            // is true; both are false with no message.
            IsSentOrSending = Message is not null && Message.SendWithMelvimex && (Message.IsSending || Message.IsSent);
            IsSentOrSendingWithoutMelvimex = Message is not null && !Message.SendWithMelvimex && (Message.IsSending || Message.IsSent);
            IsSent = Message?.IsSent ?? false;
        }

        private void UpdateMessageViolationLevel()
        {
            if (Message != null)
            {
                // Takes the highest ActionType, compared by its underlying numeric value, among
                // unhandled actions; with none, DefaultIfEmpty yields the enum's zero value.
                ViolationLevel = Message.Validations.ActionList.Where(a => !a.Handled).Select(a => a.ActionType).DefaultIfEmpty().Max();
                ProblemWith2FA = !Message.ValidSecuritySettings();
                // True while anything is unhandled or has been dismissed by ignoring; actions
                // handled in another mode do not count.
                AnyViolationsEver = Message.Validations.ActionList.Any(a => a.Handled == false || a.HandledMode == HandledMode.Ignore);
            }
        }

        private void UpdateRecipients()
        {
            if (Message != null)
            {
                // The count is taken straight from the message, while the wrapper collection is
                // reconciled afterwards through UpdateCollection.
                RecipientCount = Message.Recipients.Recipients.Count;
                // Each recipient wrapper gets a reference back to this draft wrapper.
                UpdateCollection(Recipients, Message.Recipients.Recipients.Cast<MelvimexRecipient>(), r => new MelvimexRecipientWrapper(r, _dispatcher, this));
            }
            else
            {
                RecipientCount = 0;
                ClearCollection(Recipients);
            }
        }

        /// <summary>
        /// Copies the message's expiration fields into the wrapper and announces the derived
        /// expiration properties once if any changed.
        /// </summary>
        private void UpdateScheduledExpiration()
        {
            var propertyChanged = false;

            if (TimeConstruct != Message?.Expiration?.TimeConstruct)
            {
                // Going through the setter pushes the same value back into Message.Expiration,
                // which leaves it unchanged.
                TimeConstruct = Message?.Expiration?.TimeConstruct;
                propertyChanged = true;
            }

            if (TimeValue != Message?.Expiration?.TimeValue)
            {
                TimeValue = Message?.Expiration?.TimeValue;
                propertyChanged = true;
            }

            // Entered when ExpirationSet differs from AdminPolicyIsSet or the message has
            // expiration set. Example: a policy that is set but not used, with nothing set on the
            // message and ExpirationSet false, enters and computes false.
            if (ExpirationSet != AdminPolicyIsSet || (Message?.Expiration?.ExpirationSet ?? false))
            {
                // Expiration counts as set when an admin policy is both set and used, or when the
                // message itself has expiration set.
                ExpirationSet = (AdminPolicyIsSet && (Message?.Expiration?.AdminPolicyIsUsed ?? false)) || (Message?.Expiration?.ExpirationSet ?? false);
                propertyChanged = true;
            }

            if (ExpirationMethod != Message?.Expiration?.ExpirationMethod)
            {
                ExpirationMethod = Message?.Expiration?.ExpirationMethod;
                propertyChanged = true;
            }

            if (propertyChanged)
            {
                OnPropertiesChanged(nameof(ExpirationSetCorrectlyOrNotSet), nameof(ExpirationSetCorrectly), nameof(ExpirationMessage));
            }
        }

        /// <summary>
        /// Computes size-weighted upload progress plus a smoothed speed and time-remaining
        /// estimate; firstTime restarts the baseline.
        /// </summary>
        private void UpdateTotalProgress(bool firstTime = false)
        {
            try
            {
                if (Message is null) { return; }
                var files = Message?.MessageFiles?.Files;
                if (files == null) { return; }

                var totalSize = (double)files.Sum(f => f.Size);
                if (files.Count > 0 && totalSize > 0)
                {
                    const double fullsize = 0.05;
                    const double preCalcSize = 0.02;
                    // Example: files of size 100 and 300 at progress 1.0 and 0.5 give 100 + 150 =
                    // 250 processed of 400, so 0.625.
                    var processedSize = files.Aggregate(0.0d, (s, f) => s + (f.UploadProgress * f.Size));
                    var totalProgress = processedSize / totalSize;

                    if (firstTime)
                    {
                        _uploadReferenceTime = DateTime.Now;
                        // Progress already made when tracking starts is recorded so the bar
                        // measures only what remains.
                        _totalProgressStart = totalProgress;
                        TotalUploadSpeed = 0;
                    }

                    // When everything was already uploaded at the baseline, the division below
                    // would be by zero, so nothing is updated.
                    if (_totalProgressStart < 1)
                    {
                        // Rescales from the baseline: start 0.625 and current 0.8 give (0.8 -
                        // 0.625) / 0.375, about 0.47.
                        TotalProgress = (totalProgress - _totalProgressStart) / (1 - _totalProgressStart);

                        var period = (DateTime.Now - _uploadReferenceTime);
                        // Speed is sampled at most about once per second; calls in between update
                        // only TotalProgress.
                        if (period > TimeSpan.FromSeconds(1))
                        {
                            _uploadReferenceTime = DateTime.Now;
                            // Bytes processed since the previous sample divided by elapsed
                            // seconds; for example 200 more in 2 seconds is 100 per second.
                            var uploadSpeed = (processedSize - _uploadReferenceSize) / period.TotalSeconds;
                            _uploadReferenceSize = processedSize;
                            // The weight of the new sample falls from 1 at 0% progress to 0.02 at
                            // 5% and beyond. At 2.5% it is 1 - 0.5 * 0.98 = 0.51, so early samples
                            // dominate and later ones are heavily smoothed.
                            var w = 1 - (Math.Min(TotalProgress * (1 / fullsize), 1) * (1 - preCalcSize));
                            // A zero previous speed is replaced by the raw sample instead of being
                            // blended in.
                            TotalUploadSpeed = TotalUploadSpeed == 0 ? uploadSpeed : (w * uploadSpeed) + (1 - w) * TotalUploadSpeed;
                            TotalUploadTimeRemaining = Math.Max(0, (totalSize - processedSize) / TotalUploadSpeed);
                            // Counts files not yet on the server, refreshed together with speed
                            // and remaining time.
                            TotalUploadingCount = files.Count(fl => fl.Status != EFileStatus.OnServer);
                            OnPropertiesChanged(nameof(TotalUploadSpeed), nameof(TotalUploadTimeRemaining), nameof(TotalUploadingCount));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e, elogLevel: Common.Types.ELogLevel.Warn, account: Message?.Account);
            }
        }

        private void UpdateUnsecureForwardingEnabled()
        {
            // Once CanChangeEnabled is false, this does nothing until UpdateCanChangeEnabled makes
            // it true again.
            if (!CanChangeEnabled)
            {
                return;
            }
            // Forwarding is restricted only when the configuration disables unsecure forwarding
            // and the message is a quote being sent with Melvimex.
            var value = SystemConfigurationFacade.CurrentValue.EnableUnsecureForwarding == false && (Message?.Conversation?.IsQuote == true && Message?.SendWithMelvimex == true);
            // Both flags go false together in the restricted case, locking the toggle and marking
            // unsecure forwarding as off.
            CanChangeEnabled = !value;
            UnsecureForwardingEnabled = !value;
        }

        private void UpdateVerificationEnabled()
        {
            // All is true on an empty collection, so an enabled message with no recipient wrappers
            // counts as verification-enabled.
            VerificationEnabled = Enabled && Message != null && Recipients.All(r => r.Item != null && r.AccessRightNotNone);
        }

        private void UpdateViolations()
        {
            // Collections are reconciled when the message has actions or when stale pending ones
            // need removing. Otherwise pending, filtered and dismissed are cleared.
            if (Message?.Validations?.ActionList != null && (Message.Validations.ActionList.Count > 0 || (PendingViolations?.Count ?? 0) > 0))
            {
                // Each view is reconciled from the same action list: unhandled actions, unhandled
                // actions with warnings suppressed, and actions dismissed by ignoring.
                UpdateCollection(PendingViolations, Message.Validations.ActionList.Where(a => !a.Handled).Cast<MelvimexValidationAction>(), a => new WrapperBase<MelvimexValidationAction>(a, _dispatcher));
                UpdateCollection(FilteredPendingViolations, FilterMelvimexValidationActions(Message.Validations.ActionList.Where(a => !a.Handled)).Cast<MelvimexValidationAction>(), a => new WrapperBase<MelvimexValidationAction>(a, _dispatcher));
                UpdateCollection(DismissedViolations, Message.Validations.ActionList.Where(a => a.Handled && a.HandledMode == HandledMode.Ignore).Cast<MelvimexValidationAction>(), a => new WrapperBase<MelvimexValidationAction>(a, _dispatcher));
                // True when every action is handled or ignorable, including an empty list. This
                // branch runs with an empty list only to remove stale pending wrappers.
                CanDismissAllViolations = Message.Validations.ActionList.All(a => a.Handled || a.CanIgnore);
                // True only when at least one unhandled action can be ignored. The dismiss flags
                // are left unchanged when the else branch clears the collections.
                CanDismissSomeViolation = Message.Validations.ActionList.Any(a => a.Handled == false && a.CanIgnore);
            }
            else
            {
                ClearCollection(PendingViolations);
                ClearCollection(FilteredPendingViolations);
                ClearCollection(DismissedViolations);
            }

            // Announced in both branches because its value is computed from PendingViolations.
            OnPropertyChanged(nameof(ContainsAccessRightViolation));
        }
        #endregion Methods

        /// <summary>
        /// User-facing status text chosen from secure-sending state, confidential recipients and
        /// configuration.
        /// </summary>
        public string MelvimexActiveStatus
        {
            get
            {
                if (Enabled)
                {
                    // When enabled, a compliant original mail selects the automatic-secure text,
                    // and anything else selects the protected text.
                    return Message?.IsOriginalMailNTA7516Compliant == true ?
                        ResourceProvider.GetString(@"melvimexNotificationAutomaticSecureEmail_Text") :
                        ResourceProvider.GetString(@"melvimexNotificationProtected_Text");
                }
                else
                {
                    // Confidential recipients give the blocked text while the toggle is blocked
                    // and the no-monitoring text while it is not. With no message both comparisons
                    // fail and the DLP-only or not-protected text is used.
                    if (Message?.BlockTurnMelvimexToggleOn == true && (Message?.Recipients.AllRecipientsAreConfidential == true || Message?.Recipients?.AnyDomainIsConfidential == true))
                    {
                        return ResourceProvider.GetString(@"melvimexNotificationBlockedByHighlyConfidentialDomains_Text");
                    }
                    else if (Message?.BlockTurnMelvimexToggleOn == false && (Message?.Recipients.AllRecipientsAreConfidential == true || Message?.Recipients?.AnyDomainIsConfidential == true))
                    {
                        return ResourceProvider.GetString(@"melvimexNotificationNoMonitoringHighlyConfidentialDomains_Text");
                    }
                    else if (SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode == true)
                    {
                        return ResourceProvider.GetString(@"melvimexDLPOnlyNoIssues_Text");
                    }

                    return ResourceProvider.GetString(@"melvimexNotificationNotProtected_Text");
                }
            }
        }

        #region Event handler

        /// <summary>This event handler is called whenever a property of the message account changes</summary>
        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only login-state changes matter here; other account property changes are ignored.
            if (e.ChangedProperty == EPropertyChanged.AccountIsLoggedIn)
            {
                HandleAccountUpdates();
            }
        }

        /// <summary>This event handler is called whenever the account store collection changes its items</summary>
        private void OnAccountStoreCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the account store re-runs the same account-dependent updates as a
            // login change.
            HandleAccountUpdates();
        }

        /// <summary>
        /// UpdateEnabled runs first so the verification check sees the current Enabled.
        /// UpdateCanChangeEnabled must precede UpdateUnsecureForwardingEnabled, which relies on it.
        /// </summary>
        private void HandleAccountUpdates()
        {
            UpdateEnabled();
            UpdateAccount();
            UpdateCanChangeEnabled();
            UpdateVerificationEnabled();
            UpdateUnsecureForwardingEnabled();
        }

        #endregion Event handler
    }
}
