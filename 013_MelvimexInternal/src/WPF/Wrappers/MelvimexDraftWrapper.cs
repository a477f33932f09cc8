/*
 * Mirrors one draft email message into change-notifying properties and observable collections for
 * a WPF view. Assigning Message moves a weak property-changed subscription, plus account and
 * account-store subscriptions, to the new draft, then runs UpdateAll on the UI thread. UpdateAll
 * refreshes every derived value with _noActions set, so the Enabled setter stores the message's
 * own value instead of calling back into it. After that, Message_PropertyChanged sends each
 * EPropertyChanged kind to a subset of the Update methods, and login or account-store changes run
 * HandleAccountUpdates. Wrapper collections are kept in step with the message's items by
 * UpdateCollection, expiration setters write back into Message.Expiration, and upload progress is
 * a size-weighted average with a smoothed speed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Melvimex.Internal.Models;
using Melvimex.Messages;
using Melvimex.Localization.Provider;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Time.Model;
using Melvimex.Common.Types;
using System.Collections.Specialized;
using Melvimex.Common.Model;
using Melvimex.Recipients;
using Melvimex.Accounts;
using Melvimex.Conversations;
using DateTimeExtensions;
using Melvimex.Internal.Models.Interfaces;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Holds the draft state the view binds to. Each plain property raises PropertyChanged only
    /// when the new value differs, so the Update methods can reassign values freely without causing
    /// redundant UI refreshes.
    /// </summary>
    public class MelvimexDraftWrapper : NotifyImpl
    {
        /// <summary>
        /// False when there is no message or no expiration object. UpdateScheduledExpiration
        /// compares ExpirationSet against this value to decide whether to recompute ExpirationSet.
        /// </summary>
        public bool AdminPolicyIsSet =>
            Message?.Expiration?.AdminPolicyIsSet ?? false;

        /// <summary>
        /// Set by UpdateMessageViolationLevel from the current action list. It is true when any
        /// action is still unhandled or was handled with HandledMode.Ignore, and it is recomputed
        /// on every call, so it can become false again.
        /// </summary>
        private bool _anyViolationsEver = false;
        public bool AnyViolationsEver
        {
            get => _anyViolationsEver;
            set
            {
                if (_anyViolationsEver != value)
                {
                    _anyViolationsEver = value;
                    OnPropertyChanged(nameof(AnyViolationsEver));
                }
            }
        }

        private int _attachmentCount;
        public int AttachmentCount
        {
            get => _attachmentCount;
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
        /// Builds a new snapshot of the BCC wrappers on every read. Later changes to Recipients do
        /// not reach a collection that was already returned.
        /// </summary>
        public ObservableCollection<MelvimexRecipientWrapper> BccRecipients => new(Recipients.Where(r => r.Item.RecipientType == RecipientType.BCC));

        /// <summary>
        /// Set by UpdateCanChange2FA. It is true only when a message exists and its IsLocked is
        /// false, so a null message gives false.
        /// </summary>
        private bool _canChange2FA;
        public bool CanChange2FA
        {
            get => _canChange2FA;
            set
            {
                if (_canChange2FA != value)
                {
                    _canChange2FA = value;
                    OnPropertyChanged(nameof(CanChange2FA));
                }
            }
        }
        /// <summary>
        /// Computed by UpdateCanChangeEnabled and possibly cleared again by
        /// UpdateUnsecureForwardingEnabled. Callers therefore run those two methods in that order.
        /// </summary>
        private bool _canChangeEnabled;
        public bool CanChangeEnabled
        {
            get => _canChangeEnabled;
            set
            {
                if (_canChangeEnabled != value)
                {
                    _canChangeEnabled = value;
                    OnPropertyChanged(nameof(CanChangeEnabled));
                }
            }
        }
        /// <summary>
        /// Set by UpdateViolations. It needs at least one pending wrapper, and every action in the
        /// list must be either handled or ignorable.
        /// </summary>
        private bool _canDismissAllViolations;
        public bool CanDismissAllViolations
        {
            get => _canDismissAllViolations;
            set
            {
                if (_canDismissAllViolations != value)
                {
                    _canDismissAllViolations = value;
                    OnPropertyChanged(nameof(CanDismissAllViolations));
                }
            }
        }
        /// <summary>
        /// Set by UpdateViolations. It is true when at least one unhandled action can be ignored.
        /// </summary>
        private bool _canDismissSomeViolation;
        public bool CanDismissSomeViolation
        {
            get => _canDismissSomeViolation;
            set
            {
                if (_canDismissSomeViolation != value)
                {
                    _canDismissSomeViolation = value;
                    OnPropertyChanged(nameof(CanDismissSomeViolation));
                }
            }
        }

        /// <summary>
        /// Recomputed by UpdateCanAddAttachmentViaMelvimex from the configuration and the message's
        /// toggle block.
        /// </summary>
        private bool _canAddAttachmentViaMelvimex;
        public bool CanAddAttachmentViaMelvimex
        {
            get => _canAddAttachmentViaMelvimex;
            set
            {
                if (_canAddAttachmentViaMelvimex != value)
                {
                    _canAddAttachmentViaMelvimex = value;
                    OnPropertyChanged(nameof(CanAddAttachmentViaMelvimex));
                }
            }
        }

        /// <summary>
        /// Same snapshot behaviour as BccRecipients, filtered to CC recipients.
        /// </summary>
        public ObservableCollection<MelvimexRecipientWrapper> CcRecipients => new(Recipients.Where(r => r.Item.RecipientType == RecipientType.CC));

        /// <summary>
        /// Reads the PendingViolations wrappers, which excludes handled and Information actions.
        /// UpdateViolations raises its change notification at the end of each run.
        /// </summary>
        public bool ContainsAccessRightViolation =>
            PendingViolations.Any(v => v.Item.ViolationType is EViolationType.AccessRights);

        /// <summary>
        /// Written only by SetDisplayBarDraftIcons. It requires Enabled and a logged-in account on
        /// the message.
        /// </summary>
        private bool _displayDraftBarIcons = false;
        public bool DisplayDraftBarIcons
        {
            get => _displayDraftBarIcons;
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
        /// Every condition must hold, including !HideSendViaMelvimexOptions, which is itself true
        /// when the account is logged out or DLP-only mode is on. Change notifications come from
        /// the Message setter and from the Account case in Message_PropertyChanged.
        /// </summary>
        public bool DisplayMelvimexSignIcon => Message is not null && (Message.Account?.IsLoggedIn ?? false) &&
            SystemConfigurationFacade.CurrentValue.EnableMelvimexSign && !Message.IsSavedAsDraft &&
            !Message.IsInlineResponse && !HideSendViaMelvimexOptions;

        private bool _enabled;
        /// <summary>
        /// Setting this property can toggle protection on the message itself, and the value stored
        /// afterwards may differ from the value requested. A null message makes the setter a no-op.
        /// Any exception resets _updating and is logged.
        /// </summary>
        public bool Enabled
        {
            get => _enabled;
            set
            {
                try
                {
                    // `_updating` stops a re-entrant set while ToggleMelvimex or QuoteToForward
                    // runs. The setter does nothing while no message is attached.
                    if (_enabled != value && !_updating && Message != null)
                    {
                        // _updating stays set only for the call into the message. It is cleared
                        // before the property notifications fire.
                        _updating = true;
                        _enabled = value;
                        // _noActions is true only inside UpdateAll, so the initial sync stores the
                        // message's value without calling ToggleMelvimex or QuoteToForward.
                        if (!_noActions)
                        {
                            MelvimexCore.Get<ILogger>().LogMessage($"IsQuoteValue is {Message.Conversation.IsQuote}", ELogLevel.Info);
                            // Quote drafts are converted with QuoteToForward, and other drafts are
                            // toggled. The stored value is what the message returns: if true is
                            // requested but ToggleMelvimex returns false, _enabled stays false,
                            // and the notifications below make bindings reread false.
                            _enabled = Message.Conversation.IsQuote ? Message.QuoteToForward() : Message.ToggleMelvimex(value);
                        }
                        _updating = false;
                        // The branch tests the requested value, not the stored result. Any request
                        // to turn protection off clears MelvimexEnabledAutomatically on the
                        // message.
                        if (!value)
                        {
                            Message.MelvimexEnabledAutomatically = false;
                            // _isNewMessage is true only from assigning a different Message until
                            // the end of the UpdateAll that follows. Turning protection off during
                            // that first sync is therefore not recorded as a manual choice.
                            if (!_isNewMessage)
                            {
                                SecureSendingTurnedOffManually = true;
                                // The message-level flag is left unchanged while the toggle is
                                // blocked. The wrapper-level flag above is still set.
                                if (!Message.BlockTurnMelvimexToggleOn)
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
                catch (Exception ex)
                {
                    _updating = false;
                    MelvimexCore.Get<ILogger>().LogException(ex, account: Message?.Account);
                }
            }
        }
        /// <summary>
        /// Tooltip text for the expiration control. If expiration is set and valid and
        /// TimeConstruct is known, the text is a duration tooltip. Otherwise the default tooltip is
        /// used when expiration is not set, and the no-time-value tooltip when it is set but
        /// invalid or has no TimeConstruct.
        /// </summary>
        public string ExpirationMessage
        {
            get
            {
                if (ExpirationSet && ExpirationSetCorrectly)
                {
                    if (TimeConstruct is not null)
                    {
                        // The offset is read through .Value. This branch therefore relies on
                        // ToDateOffset producing a value for any TimeValue that reaches it. The
                        // duration text is measured from the current local time.
                        var timeOffset = ETimeConstructHelper.ToDateOffset(TimeValue, TimeConstruct.Value);
                        var timeString = DateTime.Now.ToNaturalText(timeOffset!.Value.DateTime);

                        // The {{duration}} placeholder in the resource string is replaced with the
                        // natural-language duration. A null or unlisted ExpirationMethod falls
                        // back to the revoke wording.
                        return ExpirationMethod switch
                        {
                            Messages.ExpirationMethod.Revoke =>
                                ResourceProvider.GetString("melvimexDraftPaneExpiration_TimeTillRevokeTooltip").Replace("{{duration}}", timeString),
                            Messages.ExpirationMethod.Delete =>
                                ResourceProvider.GetString("melvimexDraftPaneExpiration_TimeTillDeletionTooltip").Replace("{{duration}}", timeString),
                            _ =>
                                ResourceProvider.GetString("melvimexDraftPaneExpiration_TimeTillRevokeTooltip").Replace("{{duration}}", timeString)
                        };
                    }
                }

                if (!ExpirationSet)
                {
                    return ResourceProvider.GetString("melvimexDraftPaneExpiration_DefaultTooltip");
                }

                return ResourceProvider.GetString("melvimexDraftPaneExpiration_NoTimeValueTooltip");
            }
        }

        private ExpirationMethod? _expirationMethod;
        /// <summary>
        /// Written both by the view and by UpdateScheduledExpiration. Each real change is pushed
        /// into Message.Expiration, so a sync from the message also writes the same value back to
        /// it.
        /// </summary>
        public ExpirationMethod? ExpirationMethod
        {
            get => _expirationMethod;
            set
            {
                if (_expirationMethod != value)
                {
                    _expirationMethod = value;
                    if (Message?.Expiration is not null)
                    {
                        Message.Expiration.SetExpirationMethod(value);
                    }

                    OnPropertyChanged(nameof(ExpirationMethod));
                }
            }
        }

        private bool _expirationSet;
        /// <summary>
        /// Writes through to Message.Expiration in the same way as ExpirationMethod.
        /// UpdateScheduledExpiration derives its value from the admin policy and the message's own
        /// flag.
        /// </summary>
        public bool ExpirationSet
        {
            get => _expirationSet;
            set
            {
                if (_expirationSet != value)
                {
                    _expirationSet = value;
                    if (Message?.Expiration is not null)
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
        /// False in only one case: an expiration exists, is set, and is not set correctly. A
        /// missing expiration counts as acceptable.
        /// </summary>
        public bool ExpirationSetCorrectlyOrNotSet => Message?.Expiration is null || !Message.Expiration.ExpirationSet || Message.Expiration.ExpirationSetCorrectly;

        private bool _failedUploads = false;
        /// <summary>
        /// Set by UpdateFileStatus. It is true when any file wrapper reports
        /// UploadFailedCannotRetry.
        /// </summary>
        public bool FailedUploads
        {
            get => _failedUploads;
            set
            {
                if (_failedUploads != value)
                {
                    _failedUploads = value;
                    OnPropertyChanged(nameof(FailedUploads));
                }
            }
        }

        private int _filesUploadedCount;
        /// <summary>
        /// Set by UpdateFileStatus. It counts the file wrappers whose status is OnServer.
        /// </summary>
        public int FilesUploadedCount
        {
            get => _filesUploadedCount;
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
        /// Kept in step with the message files by UpdateFiles. Each wrapper's OnProgressChanged
        /// calls OnUpdateTotalProgress, so progress from any single file refreshes the aggregate.
        /// </summary>
        public ObservableCollection<MelvimexFileWrapper> Files { get; } = [];

        /// <summary>
        /// Unhandled actions after FilterMelvimexValidationActions. Unlike PendingViolations, this
        /// list keeps Information actions.
        /// </summary>
        public ObservableCollection<WrapperBase<MelvimexValidationAction>> FilteredPendingViolations { get; } = [];

        /// <summary>
        /// Starts as true, before any message is assigned. UpdateEnabled sets it from whether
        /// Message is null.
        /// </summary>
        private bool _noMessage = true;
        public bool NoMessage
        {
            get => _noMessage;
            set
            {
                if (_noMessage != value)
                {
                    _noMessage = value;
                    OnPropertiesChanged(nameof(NoMessage));
                }
            }
        }

        /// <summary>
        /// Unhandled human-error actions of the message, synced by UpdateHumanErrorDetection.
        /// </summary>
        public ObservableCollection<WrapperBase<MelvimexHumanErrorAction>> PendingHumanErrorDetections { get; } = [];
        /// <summary>
        /// Handled actions other than Information. The else branch of UpdateViolations leaves this
        /// list unchanged.
        /// </summary>
        public ObservableCollection<WrapperBase<MelvimexValidationAction>> DismissedViolations { get; } = [];
        /// <summary>
        /// Unhandled actions other than Information. It drives ContainsAccessRightViolation and
        /// CanDismissAllViolations.
        /// </summary>
        public ObservableCollection<WrapperBase<MelvimexValidationAction>> PendingViolations { get; } = [];

        private bool _isReply;
        /// <summary>
        /// Copied from Message.Conversation.IsReply by UpdateCanChangeEnabled. A null message gives
        /// false.
        /// </summary>
        public bool IsReply
        {
            get => _isReply;
            set
            {
                if (_isReply != value)
                {
                    _isReply = value;
                    OnPropertiesChanged(nameof(IsReply));
                }
            }
        }

        private bool _isSending = false;
        /// <summary>
        /// Set by UpdateIsSending after external checks finish.
        /// </summary>
        public bool IsSending
        {
            get => _isSending;
            set
            {
                if (_isSending != value)
                {
                    _isSending = value;
                    OnPropertyChanged(nameof(IsSending));
                }
            }
        }

        private bool _isSendingWithoutMelvimex;
        /// <summary>
        /// When true, UpdateFileStatus keeps UploadingInProgress false.
        /// </summary>
        public bool IsSendingWithoutMelvimex
        {
            get => _isSendingWithoutMelvimex;
            set
            {
                if (_isSendingWithoutMelvimex != value)
                {
                    _isSendingWithoutMelvimex = value;
                    OnPropertyChanged(nameof(IsSendingWithoutMelvimex));
                }
            }
        }

        /// <summary>
        /// One wrapper per distinct recipient of the message, synced by UpdateRecipients. The To,
        /// CC and BCC views are built from this list.
        /// </summary>
        public ObservableCollection<MelvimexRecipientWrapper> Recipients { get; } = [];

        private IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Reassigning the same instance skips the subscription changes but still runs a full
        /// UpdateAll. The account subscription is attached to the account present at assignment
        /// time.
        /// </summary>
        public IMelvimexMessageOutlookEmail Message
        {
            get => _message;
            set
            {
                // Interface references are compared by reference, so only a different object
                // counts as a new message.
                _isNewMessage = _message != value;

                if (_isNewMessage)
                {
                    if (_message != null)
                    {
                        // Handlers are removed before the field changes, so the previous draft and
                        // its account stop updating this wrapper.
                        _message.PropertyChangedWeak -= Message_PropertyChanged;
                        if (_message.Account != null)
                        {
                            _message.Account.PropertyChanged -= Account_PropertyChanged;
                            // The account-store handler is removed only when the old message had
                            // an account. This matches the condition under which it was added.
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

                // UpdateAll modifies observable collections and raises bindings, so it runs
                // through OnUIThread.
                OnUIThread(new Action(UpdateAll));

                SetDisplayBarDraftIcons();

                // DisplayMelvimexSignIcon depends on several message members and is computed on
                // read, so it is notified explicitly here.
                OnPropertyChanged(nameof(DisplayMelvimexSignIcon));
            }
        }

        private bool _notMelvimexAccount;
        /// <summary>
        /// Set by UpdateAccount. It is true when there is no message, no account, or an account
        /// whose IsValidAccount is false.
        /// </summary>
        public bool NotMelvimexAccount
        {
            get => _notMelvimexAccount;
            set
            {
                if (_notMelvimexAccount != value)
                {
                    _notMelvimexAccount = value;
                    OnPropertiesChanged(nameof(NotMelvimexAccount));
                }
            }
        }

        private bool _problemWith2FA = false;
        /// <summary>
        /// Set by UpdateMessageViolationLevel as the negation of Message.ValidSecuritySettings().
        /// </summary>
        public bool ProblemWith2FA
        {
            get => _problemWith2FA;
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
        /// Files that have an unhandled violation action whose Id starts with the NotReady
        /// description. These are shown as still being validated.
        /// </summary>
        public ObservableCollection<MelvimexFileWrapper> ValidatingFiles { get; } = [];

        private int _recipientCount;
        /// <summary>
        /// MelvimexActiveStatus is re-notified only when HighlyConfidentialDomains is configured,
        /// because its confidential-domain branches depend on the recipients.
        /// </summary>
        public int RecipientCount
        {
            get => _recipientCount;
            set
            {
                if (_recipientCount != value)
                {
                    _recipientCount = value;
                    OnPropertyChanged(nameof(RecipientCount));
                    if (!string.IsNullOrWhiteSpace(SystemConfigurationFacade.CurrentValue.HighlyConfidentialDomains))
                    {
                        OnPropertyChanged(nameof(MelvimexActiveStatus));
                    }
                }
            }
        }

        private bool _secureSendingTurnedOffManually;
        /// <summary>
        /// Wrapper-level counterpart of the message flag. The Enabled setter sets it to true when
        /// protection is turned off outside the first sync of a new draft.
        /// </summary>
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
        /// True when protection is on or the highest unhandled violation is Blocking or Error. Both
        /// the Enabled setter and the ViolationLevel setter raise its notification.
        /// </summary>
        public bool EnabledOrViolationActive => Enabled ||
            ViolationLevel == ActionType.Blocking ||
            ViolationLevel == ActionType.Error;

        /// <summary>
        /// Created in the constructor with the dispatcher. UpdateAccount passes the message's
        /// account to it.
        /// </summary>
        public MelvimexConnectionStatus Status { get; }

        private TimeConstructType? _timeConstruct;
        /// <summary>
        /// Written by the view and by UpdateScheduledExpiration, and pushed into Message.Expiration
        /// on each real change.
        /// </summary>
        public TimeConstructType? TimeConstruct
        {
            get => _timeConstruct;
            set
            {
                if (_timeConstruct != value)
                {
                    _timeConstruct = value;
                    if (Message?.Expiration is not null)
                    {
                        Message.Expiration.SetTimeConstruct(value);
                    }

                    OnPropertyChanged(nameof(TimeConstruct));
                }
            }
        }

        private double? _timeValue;
        /// <summary>
        /// Writes through to Message.Expiration in the same way as TimeConstruct. ExpirationMessage
        /// combines the two values into a duration.
        /// </summary>
        public double? TimeValue
        {
            get => _timeValue;
            set
            {
                if (_timeValue != value)
                {
                    _timeValue = value;
                    if (Message?.Expiration is not null)
                    {
                        Message.Expiration.SetTimeValue(value);
                    }

                    OnPropertyChanged(nameof(TimeValue));
                }
            }
        }

        /// <summary>
        /// Same snapshot behaviour as BccRecipients, filtered to To recipients.
        /// </summary>
        public ObservableCollection<MelvimexRecipientWrapper> ToRecipients => new(Recipients.Where(r => r.Item.RecipientType == RecipientType.To));

        private int _totalFilesAttachedCount;
        /// <summary>
        /// Set by UpdateFileStatus from the number of file wrappers, not directly from the
        /// message's files.
        /// </summary>
        public int TotalFilesAttachedCount
        {
            get => _totalFilesAttachedCount;
            set
            {
                if (_totalFilesAttachedCount != value)
                {
                    _totalFilesAttachedCount = value;
                    OnPropertyChanged(nameof(TotalFilesAttachedCount));
                }
            }
        }

        private double _totalProgress;
        /// <summary>
        /// The comparison uses the raw value, but negative values are stored as 0. For example,
        /// setting -0.1 while the value is 0 stores 0 again and still raises PropertyChanged.
        /// </summary>
        public double TotalProgress
        {
            get => _totalProgress;
            set
            {
                if (_totalProgress != value)
                {
                    _totalProgress = Math.Max(value, 0);
                    OnPropertyChanged(nameof(TotalProgress));
                }
            }
        }

        /// <summary>
        /// Number of files not yet OnServer. It is refreshed at most about once a second, together
        /// with the speed.
        /// </summary>
        public int TotalUploadingCount { get; private set; }

        /// <summary>
        /// Smoothed speed in file-size units per second. Zero means no sample has been taken since
        /// the baseline.
        /// </summary>
        public double TotalUploadSpeed { get; private set; } = 0;

        /// <summary>
        /// Seconds left, computed as the remaining weighted size divided by TotalUploadSpeed, and
        /// not allowed below 0.
        /// </summary>
        public double TotalUploadTimeRemaining { get; private set; } = 0;

        private bool _unsecureForwardingEnabled;
        /// <summary>
        /// Set by UpdateUnsecureForwardingEnabled, which skips the update while CanChangeEnabled is
        /// false.
        /// </summary>
        public bool UnsecureForwardingEnabled
        {
            get => _unsecureForwardingEnabled;
            set
            {
                if (_unsecureForwardingEnabled != value)
                {
                    _unsecureForwardingEnabled = value;
                    OnPropertyChanged(nameof(UnsecureForwardingEnabled));
                }
            }
        }

        /// <summary>
        /// Guards the Enabled setter against re-entry while it calls into the message.
        /// </summary>
        private bool _updating;
        /// <summary>
        /// True only during UpdateAll. It makes the Enabled setter store values without calling
        /// into the message.
        /// </summary>
        private bool _noActions;

        private bool _uploadingInProgress;
        /// <summary>
        /// Computed by UpdateFileStatus from the wrapper counts.
        /// </summary>
        public bool UploadingInProgress
        {
            get => _uploadingInProgress;
            set
            {
                if (_uploadingInProgress != value)
                {
                    _uploadingInProgress = value;
                    OnPropertyChanged(nameof(UploadingInProgress));
                }
            }
        }

        /// <summary>
        /// Weighted progress (size times fraction) recorded at the last speed sample. The next
        /// sample's speed is measured as the difference from this value.
        /// </summary>
        private double _uploadReferenceSize = 0;
        /// <summary>
        /// Time of the last speed sample. It is reset when the baseline is taken and after each
        /// sample.
        /// </summary>
        private DateTime _uploadReferenceTime;

        private bool _verificationEnabled;
        /// <summary>
        /// Set by UpdateVerificationEnabled, which requires protection on and every recipient
        /// wrapper to have an access right other than none.
        /// </summary>
        public bool VerificationEnabled
        {
            get => _verificationEnabled;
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
        /// The is-false pattern hides the options only when an account exists and reports logged
        /// out. A null message or account leaves the options visible unless DLP-only mode is on.
        /// </summary>
        public bool HideSendViaMelvimexOptions =>
            Message?.Account?.IsLoggedIn is false ||
            SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode is true;

        /// <summary>
        /// Starts as false. The constructor's handler sets it to true once any dismissed violation
        /// appears, and nothing in this class sets it back to false.
        /// </summary>
        public NotifyWrapper<bool> ShowDismissed { get; }

        /// <summary>
        /// Total progress at the moment UpdateTotalProgress ran with firstTime set. TotalProgress
        /// is rescaled from this point, so uploads already partly done at load time appear to start
        /// from 0.
        /// </summary>
        private double _totalProgressStart = 0;
        private ActionType _violationLevel;
        /// <summary>
        /// The highest ActionType among unhandled actions, ranked by the enum's numeric order. Its
        /// setter also re-notifies EnabledOrViolationActive.
        /// </summary>
        public ActionType ViolationLevel
        {
            get => _violationLevel;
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

        /// <summary>
        /// Marks the first UpdateAll after a different message is assigned. It is cleared in
        /// UpdateAll's finally block.
        /// </summary>
        private bool _isNewMessage;
        /// <summary>
        /// The dispatcher goes to the base class and to Status and ShowDismissed, so their
        /// notifications share one UI thread.
        /// </summary>
        public MelvimexDraftWrapper(Dispatcher dispatcher) : base(dispatcher)
        {
            Status = new(dispatcher);
            ShowDismissed = new(false, dispatcher, null);
            if (DismissedViolations.Count > 0)
            {
                ShowDismissed.Value = true;
            }

            // The dismissed section is switched on once any dismissed violation exists.
            DismissedViolations.CollectionChanged += (s, e) =>
            {
                if (DismissedViolations.Count > 0)
                {
                    ShowDismissed.Value = true;
                }
            };
        }

        /// <summary>
        /// Disposes each element and then empties the collection, all on the UI thread. A null
        /// collection is ignored. If a cast or a Dispose call throws, the exception is logged and
        /// Clear is not reached.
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
                    collection.Cast<IDisposable>().Where(x => x != null).Map(c => c.Dispose());
                    collection.Clear();
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, account: Message?.Account);
                }
            });
        }

        /// <summary>
        /// Drops Warning actions when any Error or Blocking action is present, and keeps everything
        /// else. For example, [Warning, Error, Information] becomes [Error, Information], while
        /// [Warning, Information] is returned unchanged.
        /// </summary>
        private IEnumerable<IMelvimexValidationAction> FilterMelvimexValidationActions(IEnumerable<IMelvimexValidationAction> actions)
        {
            var hasWarning = actions.Any(a => a.ActionType == ActionType.Error || a.ActionType == ActionType.Blocking);
            return actions
                .Where(a => a.ActionType != ActionType.Warning || !hasWarning);
        }

        /// <summary>
        /// Sends each change kind to the Update methods that depend on it. Whatever the case,
        /// Message is re-notified at the end so bindings into the message's members reread them.
        /// </summary>
        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.ChangedProperty)
            {
                // Protection changed on the message. VerificationEnabled and the bar icons both
                // read Enabled, so they run after UpdateEnabled.
                case EPropertyChanged.SendWithMelvimex:
                    UpdateEnabled();
                    UpdateVerificationEnabled();
                    SetDisplayBarDraftIcons();
                    break;

                // UpdateFileStatus reads the Files wrappers, so it must follow UpdateFiles.
                case EPropertyChanged.IsSaveAsDone:
                case EPropertyChanged.CheckAccessRightsForAttachmentsDone:
                    UpdateTotalProgress();
                    UpdateFiles();
                    UpdateFileStatus();
                    break;

                // These events can change reply or blocking state. UpdateUnsecureForwardingEnabled
                // runs last because it may clear CanChangeEnabled, which UpdateCanChangeEnabled
                // has just recomputed.
                case EPropertyChanged.ExternalWarningActionsDone:
                case EPropertyChanged.VerificationMessageNeedsToBeAdded:
                    UpdateCanChangeEnabled();
                    UpdateCanChange2FA();
                    UpdateUnsecureForwardingEnabled();
                    break;

                case EPropertyChanged.ViolationActionsDone:
                    UpdateViolations();
                    UpdateMessageViolationLevel();
                    UpdateHumanErrorDetection();
                    break;

                // Reply status affects the violations the message reports and whether verification
                // applies.
                case EPropertyChanged.IsReply:
                    UpdateVerificationEnabled();
                    UpdateMessageViolationLevel();
                    break;

                // VerificationEnabled reads the recipient wrappers, so it runs after
                // UpdateRecipients. The publisher is informed on the UI thread.
                case EPropertyChanged.RecipientAdded:
                case EPropertyChanged.Recipients:
                case EPropertyChanged.RecipientRemoved:
                    UpdateRecipients();
                    UpdateVerificationEnabled();
                    OnUIThread(() => MelvimexCore.Get<IMelvimexDraftMessageEventPublisher>().OnRecipientsChanged(Message));
                    break;

                // Only the account view is refreshed here. A login change raised by the account
                // itself goes through HandleAccountUpdates instead.
                case EPropertyChanged.LoginStatus:
                    UpdateAccount();
                    break;

                case EPropertyChanged.Account:
                    UpdateAccount();
                    SetDisplayBarDraftIcons();
                    OnPropertyChanged(nameof(DisplayMelvimexSignIcon));
                    OnUIThread(() => MelvimexCore.Get<IMelvimexDraftMessageEventPublisher>().OnSendUsingAccountChanged(Message));
                    break;

                // Re-syncs violations and human-error detections after external checks finish or
                // an action is handled.
                case EPropertyChanged.MessageViolationLevelExternalChecksDone:
                case EPropertyChanged.ActionHandled:
                    UpdateViolations();
                    UpdateMessageViolationLevel();
                    UpdateHumanErrorDetection();
                    break;

                case EPropertyChanged.VerificationMessageExternalChecksDone:
                case EPropertyChanged.MessageExternalChecksDone:
                    UpdateIsSending();
                    break;

                case EPropertyChanged.ScheduledExpirationExternalChecksDone:
                    UpdateScheduledExpiration();
                    break;

                // CanChangeEnabled and the status text both depend on the block flag, so both are
                // refreshed.
                case EPropertyChanged.BlockTurnMelvimexToggleOn:
                    UpdateCanChangeEnabled();
                    OnPropertyChanged(nameof(MelvimexActiveStatus));
                    break;

                case EPropertyChanged.SecureSendingTurnedOffManually:
                default:
                    break;
            }

            OnPropertiesChanged(nameof(Message));
        }

        /// <summary>
        /// Callback given to each file wrapper. It passes firstTime as false, so the progress
        /// baseline is kept.
        /// </summary>
        private void OnUpdateTotalProgress() =>
            UpdateTotalProgress();

        /// <summary>
        /// Also runs after the Message setter and after SendWithMelvimex or Account changes.
        /// </summary>
        private void SetDisplayBarDraftIcons()
        {
            DisplayDraftBarIcons = Enabled && Message?.Account?.IsLoggedIn == true;
        }

        /// <summary>
        /// Status receives the account only when the message has a recipients object.
        /// NotMelvimexAccount is recomputed in every case.
        /// </summary>
        private void UpdateAccount()
        {
            if (Message?.Recipients != null && Status != null)
            {
                Status.SetAccount(Message?.Account);
            }

            // A missing account also counts as not valid, so NotMelvimexAccount is true.
            NotMelvimexAccount = Message is null || Message.Account is not IAccount { IsValidAccount: true };
        }

        /// <summary>
        /// Order matters. Enabled is settled first because later values read it, files come before
        /// file status, and CanChangeEnabled comes before UpdateUnsecureForwardingEnabled. The
        /// finally block resets both flags even when a step throws.
        /// </summary>
        private void UpdateAll()
        {
            _noActions = true;
            try
            {
                UpdateEnabled();
                UpdateAccount();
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
                UpdateTotalProgress(true);
                UpdateUnsecureForwardingEnabled();
            }
            finally
            {
                _noActions = false;
                _isNewMessage = false;
            }
        }

        /// <summary>
        /// A null message gives false, because null == false is false.
        /// </summary>
        private void UpdateCanChange2FA() =>
            CanChange2FA = Message?.IsLocked == false;

        /// <summary>
        /// Switching is allowed only for a non-reply draft whose IsReplyToSenderOriginalValue is
        /// exactly false and whose toggle is not blocked. A null value for
        /// IsReplyToSenderOriginalValue blocks switching. Conversation is dereferenced directly
        /// whenever a message exists.
        /// </summary>
        private void UpdateCanChangeEnabled()
        {
            bool canChangeEnabled =
                Message is not null &&
                !Message.Conversation.IsReply &&
                Message.Conversation.IsReplyToSenderOriginalValue == false &&
                !Message.BlockTurnMelvimexToggleOn;

            if (canChangeEnabled != CanChangeEnabled)
            {
                CanChangeEnabled = canChangeEnabled;
            }

            IsReply = Message?.Conversation.IsReply ?? false;
        }

        public void UpdateCanAddAttachmentViaMelvimex()
        {
            // Melvimex attachments need the configuration switch, and are refused only when the
            // toggle is blocked. A null message does not block them.
            CanAddAttachmentViaMelvimex =
                SystemConfigurationFacade.CurrentValue.AreMelvimexAttachmentsEnabled &&
                Message?.BlockTurnMelvimexToggleOn != true;
        }

        /// <summary>
        /// Diffs wrappers against source items by reference, on the UI thread. Wrappers whose item
        /// disappeared are removed and disposed, and existing wrappers are kept. New items are
        /// appended at the end, so order is not re-sorted. A duplicated source item gets one
        /// wrapper, because the second copy finds the wrapper already added for the first.
        /// </summary>
        private void UpdateCollection<T, W>(ObservableCollection<W> collection, IEnumerable<T> list, Func<T, W> wrapperer, Action finalAction = null) where T : MelvimexBase where W : WrapperBase<T>
        {
            OnUIThread(() =>
            {
                // Both loops iterate over snapshots taken with ToList, so collection can be
                // modified inside the loops.
                foreach (var wrapper in collection.ToList())
                {
                    if (!list.Any(f => f == wrapper.Item))
                    {
                        collection.Remove(wrapper);
                        wrapper.Dispose();
                    }
                }
                foreach (var file in list.ToList())
                {
                    if (!collection.Any(w => w.Item == file))
                    {
                        var fw = wrapperer.Invoke(file);
                        collection.Add(fw);
                    }
                }
                // Runs after the collection is consistent, for callers that need the final
                // contents.
                finalAction?.Invoke();
            });
        }

        /// <summary>
        /// Goes through the Enabled setter. Inside UpdateAll it only stores the value; elsewhere,
        /// such as after a SendWithMelvimex change, the setter also calls back into the message
        /// with the value just read from it.
        /// </summary>
        private void UpdateEnabled()
        {
            NoMessage = Message == null;
            bool enabled = Message?.SendWithMelvimex ?? false;
            if (enabled != Enabled)
            {
                Enabled = enabled;
            }
        }

        /// <summary>
        /// With a files list present, both wrapper collections are synced. Without one, they are
        /// cleared and AttachmentCount is set to 0.
        /// </summary>
        private void UpdateFiles()
        {
            var files = Message?.MessageFiles?.Files;
            if (files != null)
            {
                try
                {
                    AttachmentCount = files.Count;

                    // Validating files are recognised by an action Id prefix taken from the
                    // NotReady description, and only while that action is unhandled.
                    var notReady = EExternalActions.NotReady.GetDescription();
                    UpdateCollection(
                        Files,
                        files.Cast<MelvimexFile>(),
                        r => new(r, _dispatcher)
                        {
                            OnProgressChanged = OnUpdateTotalProgress
                        }
                    );

                    UpdateCollection(
                        ValidatingFiles,
                        files.Cast<MelvimexFile>().Where(f => f.ViolationActions.IsAny(v => v.Id.StartsWith(notReady) && !v.Handled)),
                        r => new(r, _dispatcher)
                    );
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, account: Message?.Account);
                }
            }
            else
            {
                AttachmentCount = 0;
                ClearCollection(Files);
                ClearCollection(ValidatingFiles);
            }
        }

        /// <summary>
        /// Derives upload flags and counts from the Files wrappers. It therefore reflects
        /// UpdateFiles only after that method's UI-thread update has run.
        /// </summary>
        private void UpdateFileStatus()
        {
            try
            {
                FailedUploads = Files.Any(f => f.Item.Status == EFileStatus.UploadFailedCannotRetry);
                FilesUploadedCount = Files.Count(f => f.Item.Status == EFileStatus.OnServer);
                TotalFilesAttachedCount = Files.Count;
                // UploadingInProgress needs at least one attached file not yet on the server, and
                // it stays false while sending without Melvimex. The counts come from the wrapper
                // collection, not directly from the message files.
                UploadingInProgress = FilesUploadedCount < TotalFilesAttachedCount && TotalFilesAttachedCount > 0 && !IsSendingWithoutMelvimex;
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: Message?.Account);
            }
        }

        /// <summary>
        /// A null message clears the list and disposes the wrappers. Otherwise the list holds only
        /// unhandled human-error actions.
        /// </summary>
        private void UpdateHumanErrorDetection()
        {
            if (Message == null)
            {
                ClearCollection(PendingHumanErrorDetections);
                return;
            }
            UpdateCollection(
                PendingHumanErrorDetections,
                Message.HumanErrorDetection.MelvimexHumanErrorActions.Where(a => !a.Handled),
                a => new WrapperBase<MelvimexHumanErrorAction>(a, _dispatcher)
            );
        }

        /// <summary>
        /// True while the message is either preparing to send or being sent.
        /// </summary>
        private void UpdateIsSending() =>
            IsSending = Message is not null && (Message.IsSending || Message.IsBeeingSent);

        /// <summary>
        /// With no unhandled actions, DefaultIfEmpty gives default(ActionType), the enum's zero
        /// value, as the level. A null message leaves all three values as they were.
        /// </summary>
        private void UpdateMessageViolationLevel()
        {
            if (Message != null)
            {
                ViolationLevel = Message.Validations.ActionList.Where(a => !a.Handled).Select(a => a.ActionType).DefaultIfEmpty().Max();
                ProblemWith2FA = !Message.ValidSecuritySettings();
                AnyViolationsEver = Message.Validations.ActionList.Any(a => !a.Handled || a.HandledMode == HandledMode.Ignore);
            }
        }

        /// <summary>
        /// RecipientCount comes directly from the message's recipients. A null message resets the
        /// count and clears the wrappers.
        /// </summary>
        private void UpdateRecipients()
        {
            if (Message != null)
            {
                RecipientCount = Message.Recipients.Recipients.Count;
                UpdateCollection(
                    Recipients,
                    Message.Recipients.Recipients.Cast<MelvimexRecipient>(),
                    r => new(r, _dispatcher, this)
                );
            }
            else
            {
                RecipientCount = 0;
                ClearCollection(Recipients);
            }
        }

        /// <summary>
        /// Copies the message's expiration settings into the wrapper's properties. Those setters
        /// also write back to the message. Any change re-notifies the three derived expiration
        /// properties.
        /// </summary>
        private void UpdateScheduledExpiration()
        {
            var raiseCorrectlyChanged = false;
            if (TimeConstruct != Message?.Expiration?.TimeConstruct)
            {
                TimeConstruct = Message?.Expiration?.TimeConstruct;
                raiseCorrectlyChanged = true;
            }

            if (TimeValue != Message?.Expiration?.TimeValue)
            {
                TimeValue = Message?.Expiration?.TimeValue;
                raiseCorrectlyChanged = true;
            }

            // Re-evaluates when the current flag differs from the admin policy or the message has
            // its own expiration. For example, with the policy set but not used and no own
            // expiration: false != true passes the test, the new value stays false, and the
            // derived properties are notified anyway.
            if (ExpirationSet != AdminPolicyIsSet || Message?.Expiration?.ExpirationSet == true)
            {
                ExpirationSet = (AdminPolicyIsSet && Message?.Expiration?.AdminPolicyIsUsed == true) || Message?.Expiration?.ExpirationSet == true;
                raiseCorrectlyChanged = true;
            }

            if (ExpirationMethod != Message?.Expiration?.ExpirationMethod)
            {
                ExpirationMethod = Message?.Expiration?.ExpirationMethod;

                raiseCorrectlyChanged = true;
            }

            if (raiseCorrectlyChanged)
            {
                OnPropertiesChanged(nameof(ExpirationSetCorrectlyOrNotSet), nameof(ExpirationSetCorrectly), nameof(ExpirationMessage));
            }
        }

        /// <summary>
        /// Progress is each file's UploadProgress, as a fraction, weighted by its size. For
        /// example, 100 at 0.5 plus 300 at 0.1 gives 80 of 400, which is 0.2. Nothing happens
        /// without a message, without files, or when the total size is 0.
        /// </summary>
        private void UpdateTotalProgress(bool firstTime = false)
        {
            try
            {
                if (Message == null) return;
                var files = Message?.MessageFiles?.Files;
                if (files == null) return;

                long maxSize = files.Sum(f => f.Size);

                if (files.Count > 0 && maxSize > 0)
                {
                    double progress = files.Aggregate(0.0, (s, f) => s + f.UploadProgress * f.Size);
                    double totalProgress = progress / maxSize;

                    // The first call for a message sets the baseline. Speed starts at 0 so the
                    // first sample is taken as is.
                    if (firstTime)
                    {
                        _uploadReferenceTime = DateTime.Now;
                        _totalProgressStart = totalProgress;
                        TotalUploadSpeed = 0;
                    }

                    // A baseline of 1 or more means everything was already uploaded, so the values
                    // are left unchanged.
                    if (_totalProgressStart < 1)
                    {
                        // Progress since the baseline, rescaled to 0–1. For example, with a
                        // baseline of 0.2 and a current total of 0.6, the result is 0.4 / 0.8 =
                        // 0.5.
                        TotalProgress = (totalProgress - _totalProgressStart) / (1 - _totalProgressStart);

                        var interval = DateTime.Now - _uploadReferenceTime;
                        // Speed is sampled only when more than one second has passed, which limits
                        // how often the speed values change.
                        if (interval > TimeSpan.FromSeconds(1))
                        {
                            _uploadReferenceTime = DateTime.Now;
                            var currentSpeed = (progress - _uploadReferenceSize) / interval.TotalSeconds;

                            _uploadReferenceSize = progress;

                            // The weight of a new sample falls as progress grows. At 0 progress,
                            // factor 1 uses the raw sample; at 0.025, factor 0.51; at 0.05 and
                            // above, factor 0.02 mostly keeps the previous speed.
                            double factor = 1 - Math.Min(TotalProgress * 20, 1) * 0.98;
                            TotalUploadSpeed = TotalUploadSpeed == 0 ? currentSpeed : factor * currentSpeed + (1 - factor) * TotalUploadSpeed;

                            TotalUploadTimeRemaining = Math.Max(0, (maxSize - progress) / TotalUploadSpeed);

                            TotalUploadingCount = files.Count(fl => fl.Status != EFileStatus.OnServer);

                            OnPropertiesChanged(
                                nameof(TotalUploadSpeed),
                                nameof(TotalUploadTimeRemaining),
                                nameof(TotalUploadingCount)
                            );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, account: Message?.Account);
            }
        }

        /// <summary>
        /// Does nothing while CanChangeEnabled is false. Once it clears that flag, later calls
        /// return early until UpdateCanChangeEnabled sets it again.
        /// </summary>
        private void UpdateUnsecureForwardingEnabled()
        {
            if (!CanChangeEnabled)
            {
                return;
            }

            // When unsecure forwarding is disabled in the configuration and the draft is a quote
            // being sent with Melvimex, both CanChangeEnabled and UnsecureForwardingEnabled become
            // false.
            var unsecureForwardingEnabled = !SystemConfigurationFacade.CurrentValue.EnableUnsecureForwarding &&
                Message?.Conversation?.IsQuote == true &&
                Message is IMelvimexDraftMessage { SendWithMelvimex: true };
            CanChangeEnabled = !unsecureForwardingEnabled;
            UnsecureForwardingEnabled = !unsecureForwardingEnabled;
        }

        /// <summary>
        /// All is true for an empty list, so a protected draft with no recipient wrappers still
        /// enables verification.
        /// </summary>
        private void UpdateVerificationEnabled()
        {
            VerificationEnabled =
                Enabled &&
                Message != null &&
                Recipients.All(r => r.Item != null && r.AccessRightNotNone);
        }

        /// <summary>
        /// The first branch runs when the message has actions, or when the wrapper still shows
        /// pending ones, so it can empty the wrapper lists. Information actions are left out of the
        /// pending and dismissed lists but reach the filtered list.
        /// </summary>
        private void UpdateViolations()
        {
            if (Message?.Validations?.ActionList != null && (Message.Validations.ActionList.Count > 0 || PendingViolations?.Count > 0))
            {
                UpdateCollection(
                    PendingViolations,
                    Message.Validations.ActionList.Where(a => !a.Handled && a.ActionType != ActionType.Information).Cast<MelvimexValidationAction>(),
                    a => new WrapperBase<MelvimexValidationAction>(a, _dispatcher)
                );
                UpdateCollection(
                    FilteredPendingViolations,
                    FilterMelvimexValidationActions(Message.Validations.ActionList.Where(a => !a.Handled)).Cast<MelvimexValidationAction>(),
                    a => new WrapperBase<MelvimexValidationAction>(a, _dispatcher)
                );

                UpdateCollection(
                    DismissedViolations,
                    Message.Validations.ActionList.Where(a => a.Handled && a.ActionType != ActionType.Information).Cast<MelvimexValidationAction>(),
                    a => new WrapperBase<MelvimexValidationAction>(a, _dispatcher)
                );

                CanDismissAllViolations = PendingViolations.Count > 0 && Message.Validations.ActionList.All(a => a.Handled || a.CanIgnore);
                CanDismissSomeViolation = Message.Validations.ActionList.Any(a => !a.Handled && a.CanIgnore);
            }
            else
            {
                // The pending and filtered lists are cleared here. The dismissed list keeps its
                // contents.
                ClearCollection(PendingViolations);
                ClearCollection(FilteredPendingViolations);
            }

            OnPropertyChanged(nameof(ContainsAccessRightViolation));
        }

        /// <summary>
        /// Status text. When protection is off, the confidential-domain texts are chosen first,
        /// depending on whether the toggle is blocked. Otherwise the not-protected text is used, or
        /// the DLP-only text when that mode is on. When protection is on, a compliant original mail
        /// gets the automatic text.
        /// </summary>
        public string MelvimexActiveStatus
        {
            get
            {
                if (!Enabled)
                {
                    // When recipients are confidential and the toggle is blocked, the blocked text
                    // is shown. When they are confidential and the toggle is explicitly not
                    // blocked, the no-monitoring text is shown. A null block flag skips both
                    // branches.
                    if ((Message?.BlockTurnMelvimexToggleOn ?? false) && ((Message?.Recipients.AllRecipientsAreConfidential ?? false) ||
                        Message?.Recipients?.AnyDomainIsConfidential == true))
                    {
                        return ResourceProvider.GetString("melvimexNotificationBlockedByHighlyConfidentialDomains_Text");
                    }
                    else if (Message?.BlockTurnMelvimexToggleOn == false && ((Message?.Recipients.AllRecipientsAreConfidential ?? false) ||
                        Message?.Recipients?.AnyDomainIsConfidential == true))
                    {
                        return ResourceProvider.GetString("melvimexNotificationNoMonitoringHighlyConfidentialDomains_Text");
                    }
                    else if (SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode is not true)
                    {
                        return ResourceProvider.GetString("melvimexNotificationNotProtected_Text");
                    }
                    else
                    {
                        return ResourceProvider.GetString("melvimexDLPOnlyNoIssues_Text");
                    }
                }
                else
                {
                    if (Message?.IsOriginalMailNTA7516Compliant ?? false)
                    {
                        return ResourceProvider.GetString("melvimexNotificationAutomaticSecureEmail_Text");
                    }

                    return ResourceProvider.GetString("melvimexNotificationProtected_Text");
                }
            }
        }

        /// <summary>
        /// Only login changes are handled. Other account property changes are ignored.
        /// </summary>
        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.LoginStatus)
            {
                HandleAccountUpdates();
            }
        }

        /// <summary>
        /// Any change to the account collection triggers the same refresh as a login change.
        /// </summary>
        private void OnAccountStoreCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HandleAccountUpdates();
        }

        /// <summary>
        /// Refreshes what depends on the account or login state. The same ordering rules as
        /// UpdateAll apply: Enabled first, and CanChangeEnabled before the forwarding check.
        /// </summary>
        private void HandleAccountUpdates()
        {
            UpdateEnabled();
            UpdateAccount();
            UpdateCanChangeEnabled();
            UpdateVerificationEnabled();
            UpdateUnsecureForwardingEnabled();
        }
    }
}
