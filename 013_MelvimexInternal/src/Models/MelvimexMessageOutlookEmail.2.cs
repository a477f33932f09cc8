/*
 * Models one outgoing mail draft and keeps its secure-sending state, which lives partly on the
 * wrapped MelvimexDraftMessage and partly in local flags. The constructor builds child objects for
 * validations, bodies, recipients, files, sender, conversation and expiration, and relays their
 * change events through this object. SetEmailAddress binds the draft to an account, then resets
 * validation and reapplies the monitoring and auto-enable defaults. SetReplyOn, SetQuoteOn and
 * RemoveReplyOrQuote link the draft to an incoming conversation or unlink it, and ToggleMelvimex
 * is the single gate for turning secure sending on or off. Sending goes through
 * CheckIfAllowedToSendWithoutMelvimexAsync and then TrySendWithMelvimexAsync, which share the
 * MelvimexEnabledDuringSend flag, and Close tears down every child.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Accounts;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Core;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Extensions.Analytics;
using Melvimex.Files;
using Melvimex.Internal.Analytics.Creator;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Support.Validator.Contracts;
using Melvimex.Legacy;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Preferences;
using Melvimex.Recipients;
using Melvimex.Rules;
using Melvimex.Validation;
using ConversationParticipant = Melvimex.Communication.Api.Models.ConversationParticipant;
using IMelvimexRecipient = Melvimex.Internal.Models.Interfaces.IMelvimexRecipient;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Draft model whose reply, quote, lock and monitoring rules decide whether the mail goes out
    /// through Melvimex. Most setters raise change notifications, which OnPropertyChangedHook
    /// forwards only while the draft is active.
    /// </summary>
    [Obsolete("Use Melvimex.Messages.IMelvimexDraftMessage instead.")]
    public class MelvimexMessageOutlookEmail : LegacyMelvimexMessageBase<IMelvimexDraftMessage>, IMelvimexMessageOutlookEmail
    {
        #region Fields

        /// <summary>
        /// Descriptions of validation actions that do not count toward the BusinessRule tutorial.
        /// OnPropertyChangedHook completes that tutorial as soon as any action key outside this
        /// list is present.
        /// </summary>
        private static readonly List<string> _skipForTutorial = new List<string>
        {
            EInternalActions.MissingSecurity.GetDescription(),
            EInternalActions.RequirededRecipients.GetDescription(),
            EInternalActions.BccinSecureMessage.GetDescription(),
            EInternalActions.HtmlFormat.GetDescription(),
            EInternalActions.AutoResolve.GetDescription(),
            EInternalActions.AutoFilledRecipient.GetDescription(),
            EInternalActions.BccinSecureSignMessage.GetDescription(),
            EExternalActions.AttachmentsForgotten.GetDescription(),
            EExternalActions.NotReady.GetDescription(),
            EExternalActions.AccessRightPossible.GetDescription()
        };

        /// <summary>
        /// Only changes while SendWithMelvimex is on. See the DeferredDeliveryTimeSet setter.
        /// </summary>
        private bool _deferredDeliveryTimeSet = false;

        /// <summary>
        /// The last address passed to SetEmailAddress, kept even when it is invalid, so that
        /// Account_PropertyChanged can run SetEmailAddress again with it when the account's address
        /// changes.
        /// </summary>
        private EmailAddress _emailAddress;

        /// <summary>
        /// While true, the MonitoringEnabled and SendWithMelvimex setters ignore writes.
        /// UpdateReply sets it for replies, and RemoveReplyOrQuote clears it.
        /// </summary>
        private bool _isLocked = false;

        private bool _isSaved = false;

        private bool _isSending = false;

        private bool _isSent = false;

        /// <summary>
        /// Monitoring starts on. SetEmailAddress later replaces it with the rule-based default.
        /// </summary>
        private bool _monitoringEnabled = true;

        /// <summary>
        /// Guard used during reply changes. SetReplyOn refuses to start while it is set, and
        /// RemoveReplyOrQuote holds it while it clears the reply links.
        /// </summary>
        private bool _nowSetReplyOn = false;

        /// <summary>
        /// Set by Rendered(). After that, every account switch in SetEmailAddress repeats the
        /// FirstNormalUser tutorial check.
        /// </summary>
        private bool _rendered = false;

        /// <summary>
        /// Armed by SetMonitoring when monitoring and secure sending are both requested. The next
        /// ToggleMelvimex(false) clears it and switches monitoring off as well.
        /// </summary>
        private bool _canDeactivateMonitoringWhenMelvimexIsOff = false;
        /// <summary>
        /// Backing field for BlockTurnMelvimexToggleOn. ToggleMelvimex reads it to force secure
        /// sending off and to remove Melvimex attachments without asking.
        /// </summary>
        private bool _blockTurnMelvimexToggleOn;
        #endregion

        #region Constructors and Finalizers

        /// <summary>
        /// Starts with no account, so account-dependent members such as IsEnabled stay false until
        /// SetEmailAddress resolves one. Every child receives this instance as its owner, and its
        /// change events are relayed upward.
        /// </summary>
        public MelvimexMessageOutlookEmail(MelvimexMessageId melvimexMessageId, bool sendWithMelvimex = false)
        {
            // The draft holds the secure-sending flag that the SendWithMelvimex property reads and
            // writes, so the draft must exist before any child is created.
            MelvimexMessage = new MelvimexDraftMessage(melvimexMessageId)
            {
                SendWithMelvimex = sendWithMelvimex
            };

            // Restates the field defaults, so a new draft starts unlocked, unsent, unsaved,
            // inactive, not sending, not rendered and with monitoring on.
            _monitoringEnabled = true;
            _isLocked = false;
            _isSent = false;
            _isSaved = false;
            IsActive = false;
            _nowSetReplyOn = false;
            _canDeactivateMonitoringWhenMelvimexIsOff = false;
            _isSending = false;
            _rendered = false;

            Validations = new MelvimexValidations(this);
            ((IMelvimexBase)Validations).PropertyChanged += Relay_PropertyChanged;

            HumanErrorDetection = new MelvimexHumanErrorDetection(this);
            HumanErrorDetection.PropertyChanged += Relay_PropertyChanged;
            Bodies = new MelvimexMessageBodies(this);
            ((MelvimexMessageBodies)Bodies).PropertyChanged += Relay_PropertyChanged;
            Recipients = new MelvimexMessageRecipients(this);
            ((IMelvimexBase)Recipients).PropertyChanged += Relay_PropertyChanged;
            // Files use Files_PropertyChanged instead of the plain relay, because a file attached
            // via Melvimex must also switch secure sending on.
            MessageFiles = new MelvimexMessageFiles(this);
            ((IMelvimexBase)MessageFiles).PropertyChanged += Files_PropertyChanged;
            Sender = new MelvimexMessageSender(this);
            ((IMelvimexBase)Sender).PropertyChanged += Relay_PropertyChanged;
            Validation = new MelvimexMessageValidation(this);
            ((IMelvimexBase)Validation).PropertyChanged += Relay_PropertyChanged;
            Conversation = new MelvimexMessageConversation(this);
            ((IMelvimexBase)Conversation).PropertyChanged += Relay_PropertyChanged;
            Expiration = new MelvimexMessageExpiration(this);
            Expiration.PropertyChanged += Relay_PropertyChanged;
        }
        #endregion

        #region Public and Internal Properties
        public IMelvimexAccount Account { get; private set; }

        /// <summary>
        /// Returns null until SetEmailAddress finds a matching account.
        /// </summary>
        public IAccount GetAccount()
        {
            return Account;
        }

        public IMelvimexMessageBody Bodies { get; }

        /// <summary>
        /// Needs at least one recipient. An empty recipient list gives false.
        /// </summary>
        public bool CanTrySend
        {
            get
            {
                return Recipients.Recipients.Count > 0;
            }
        }

        public IMelvimexMessageConversation Conversation { get; }

        /// <summary>
        /// Dropped entirely while SendWithMelvimex is off, so the field keeps its old value. A
        /// change notification is raised only when the value turns true.
        /// </summary>
        public bool DeferredDeliveryTimeSet
        {
            get
            {
                return _deferredDeliveryTimeSet;
            }

            set
            {
                if (_deferredDeliveryTimeSet != value)
                {
                    if (SendWithMelvimex)
                    {
                        _deferredDeliveryTimeSet = value;
                        if (value)
                        {
                            OnPropertyChanged(EPropertyChanged.IDeferredDeliveryTimeSet);
                        }
                    }
                }
            }
        }

        public MelvimexMessageExpiration Expiration { get; }

        public Interfaces.IMelvimexMessageFiles MessageFiles { get; }

        public MelvimexHumanErrorDetection HumanErrorDetection { get; }

        public bool IsActive { get; private set; }

        public bool IsBeeingSent { get; private set; }

        /// <summary>
        /// False while no account is bound.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return ((IAccount)Account)?.IsValidAccount ?? false;
            }
        }

        public bool IsReplyOrQuote
        {
            get
            {
                return Conversation.IsReply || Conversation.IsQuote;
            }
        }

        public bool IsReply
        {
            get
            {
                return Conversation.IsReply;
            }
        }

        public bool IsQuote
        {
            get
            {
                return Conversation.IsQuote;
            }
        }

        /// <summary>
        /// True only for recipients marked highly confidential while secure sending is off. For
        /// example, both flags true gives false, because sending is already secure.
        /// </summary>
        public bool IsHighlyConfidentialMessage
        {
            get
            {
                return Recipients.ConsiderAsHighlyConfidential && !SendWithMelvimex;
            }
        }

        public bool IsLocked { get => _isLocked; private set => _isLocked = value; }

        public bool IsPreferencesSaved { get; set; }

        /// <summary>
        /// Setting true marks every current file as saved, so RemoveUnsavedFiles keeps them when
        /// the draft goes inactive. Setting false leaves the files alone, which is why Delete
        /// clears them one by one.
        /// </summary>
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }

            set
            {
                _isSaved = value;
                if (_isSaved)
                {
                    foreach (IMelvimexFile file in MessageFiles.Files)
                    {
                        file.IsSaved = true;
                    }
                }
            }
        }

        /// <summary>
        /// Raises IsSending only on an actual change. Both send methods set it true and reset it in
        /// their finally blocks.
        /// </summary>
        public bool IsSending
        {
            get
            {
                return _isSending;
            }

            set
            {
                if (_isSending != value)
                {
                    _isSending = value;
                    OnPropertyChanged(EPropertyChanged.IsSending);
                }
            }
        }

        public bool IsSent
        {
            get
            {
                return _isSent;
            }

            set
            {
                if (_isSent != value)
                {
                    _isSent = value;
                    OnPropertyChanged(EPropertyChanged.IsSent);
                }
            }
        }

        public bool IsOriginalMailNTA7516Compliant { get; set; }

        /// <summary>
        /// Write-only from outside: the getter is private.
        /// </summary>
        public string MessageSignature { private get; set; }

        public bool MonitoringEnabled
        {
            get
            {
                return _monitoringEnabled;
            }

            // Writes are ignored while _isLocked is set, by SetPreferences or the IsLocked
            // property.
            protected set
            {
                if (_monitoringEnabled != value)
                {
                    if (!_isLocked)
                    {
                        _monitoringEnabled = value;
                        // Switching monitoring off silently removes all files. Each accepted
                        // change raises both MonitoringEnabled and ForceMonitoringEnabled.
                        if (!value)
                        {
                            MessageFiles.RemoveAllSilent();
                        }

                        OnPropertyChanged(EPropertyChanged.MonitoringEnabled);
                        OnPropertyChanged(EPropertyChanged.ForceMonitoringEnabled);
                    }
                }
            }
        }

        public IMelvimexMessageRecipients Recipients { get; }

        public string ParentMailEntryId { get; set; }

        public bool SendConfirmationValid { get; set; }

        public IMelvimexMessageSender Sender { get; }

        public bool MailCanceledWhileSending { get; set; }

        /// <summary>
        /// Reads and writes the flag on the wrapped draft. Writes that change nothing, or that
        /// arrive while the draft is locked, are ignored without any event.
        /// </summary>
        public bool SendWithMelvimex
        {
            get
            {
                return MelvimexMessage.SendWithMelvimex;
            }

            set
            {
                if (MelvimexMessage.SendWithMelvimex != value)
                {
                    if (!_isLocked)
                    {
                        MelvimexMessage.SendWithMelvimex = value;

                        // When secure sending turns on, embedded files are reset and the envelope
                        // is validated, unless the recipients are highly confidential. An
                        // analytics event and a notification follow in both directions.
                        if (MelvimexMessage.SendWithMelvimex)
                        {
                            MessageFiles.ResetEmbeddedFiles();                            
                            if (!Recipients.ConsiderAsHighlyConfidential)
                            {
                                Validation.ValidateEnvelopeIfNotValidated();
                            }
                        }

                        CreateSendWithMelvimexChangedAnalyticsEvent();
                        OnPropertyChanged(EPropertyChanged.SendWithMelvimex);
                    }
                }
            }
        }

        public Interfaces.IMelvimexMessageValidation Validation { get; }

        public IMelvimexValidations Validations { get; }

        public bool MelvimexEnabledAutomatically { get; set; }

        public bool MelvimexEnabledDuringSend { get; private set; }

        public bool SecureSendingTurnedOffManually
        {
            get
            {
                return MelvimexMessage.SecureSendingTurnedOffManually;
            }
            set
            {
                MelvimexMessage.SecureSendingTurnedOffManually = value;
            }
        }

        /// <summary>
        /// Turning the block on while secure sending is on calls ToggleMelvimex(false). Because the
        /// block is already set, that call removes files attached via Melvimex without showing the
        /// confirmation dialog.
        /// </summary>
        public bool BlockTurnMelvimexToggleOn
        {
            get => _blockTurnMelvimexToggleOn;
            set
            {
                if (_blockTurnMelvimexToggleOn != value)
                {
                    _blockTurnMelvimexToggleOn = value;
                    if (value && SendWithMelvimex)
                    {
                        ToggleMelvimex(false);
                    }
                    OnPropertyChanged(EPropertyChanged.BlockTurnMelvimexToggleOn);
                }
            }
        }

        public KeyValuePair<string, string> MSIPLabel { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the start of every non-overlapping match, or null for a null or empty str. For
        /// example, "abcabc" with "bc" gives 1, then a search from 3 gives 4, then a search from 6
        /// gives -1, so the result is [1, 4].
        /// </summary>
        public static List<int> AllIndexesOf(string str, string value)
        {
            if (!string.IsNullOrEmpty(str))
            {
                List<int> indexes = new List<int>();
                // Each search resumes after the previous match by adding value.Length, so "aaa"
                // with "aa" yields only [0].
                for (int index = 0; ; index += value.Length)
                {
                    index = str.IndexOf(value, index);
                    if (index == -1)
                    {
                        return indexes;
                    }

                    indexes.Add(index);
                }
            }

            return null;
        }

        /// <summary>
        /// Raises IsBeingSent on every call, even when the value does not change.
        /// </summary>
        public void SetSendState(bool isBeingSent)
        {
            IsBeeingSent = isBeingSent;
            OnPropertyChanged(EPropertyChanged.IsBeingSent);
        }

        /// <summary>
        /// StopPropertyUpdates stays true throughout the teardown and is reset only at the end. The
        /// base class closes first, then validation, files and recipients are closed and emptied.
        /// </summary>
        public override async Task Close()
        {
            StopPropertyUpdates = true;
            await base.Close();

            // Any failure while cancelling or closing validation is swallowed, so that files and
            // recipients still get closed.
            try
            {
                Validation.CancelValidation();
                await ((IMelvimexBase)Validation).Close();
            }
            catch
            {
            }

            foreach (IMelvimexFile file in MessageFiles.Files)
            {
                await ((IMelvimexBase)file).Close();
            }

            MessageFiles.Files.Clear();

            foreach (IMelvimexRecipient recipient in Recipients.Recipients)
            {
                await (recipient as MelvimexRecipient).Close();
            }

            Recipients.Clear();

            // A saved draft keeps its envelope. An unsaved one has it cleaned up, which is the
            // branch Delete relies on.
            if (!IsSaved)
            {
                await Conversation.CleanupEnvelopeAsync();
            }

            StopPropertyUpdates = false;
        }

        /// <summary>
        /// Clears the saved flag on each file and on the draft before calling Close, so that Close
        /// takes the envelope cleanup branch.
        /// </summary>
        public async Task Delete()
        {
            foreach (IMelvimexFile file in MessageFiles.Files)
            {
                file.IsSaved = false;
            }

            IsSaved = false;

            await Close();
        }

        /// <summary>
        /// Returns the state of SendWithMelvimex after the attempt, which can differ from enable.
        /// For example, on a locked reply, ToggleMelvimex(false) leaves the setter ignored and
        /// returns true.
        /// </summary>
        public bool ToggleMelvimex(bool enable)
        {
            try
            {
                if (SendWithMelvimex != enable)
                {
                    if (SendWithMelvimex)
                    {
                        if (MessageFiles.Files.Any(f => f.IsAttachedViaMelvimex))
                        {
                            int attachedViaMelvimexCount = MessageFiles.Files.Count(f => f.IsAttachedViaMelvimex);
                            // Turning secure sending off would orphan files that only exist
                            // through Melvimex, so they are removed, either silently when the
                            // toggle is blocked or after the user agrees in the dialog.
                            if (BlockTurnMelvimexToggleOn || _melvimexUIController.ShowDisableWithAttachments(attachedViaMelvimexCount))
                            {
                                MessageFiles.Files.Where(f => f.IsAttachedViaMelvimex).Map(f => f.RemoveFromMessage());
                            }
                            else
                            {
                                // Abort relevant action (clicking Melvimex toggle).
                                return SendWithMelvimex;
                            }
                        }
                    }

                    // This check runs only when turning secure sending off. If the sign session
                    // validator reports that ending the session must be blocked, the toggle is
                    // cancelled.
                    if (SendWithMelvimex && MelvimexCore.Get<ISignSessionValidator>().EvaluateEndingSession(MelvimexMessageId.MessageId))
                    {
                        // Abort relevant action (clicking Melvimex toggle).
                        return SendWithMelvimex;
                    }

                    SendWithMelvimex = enable;
                }

                // Applies the block after every toggle. With enable true and the block set, the
                // line above turns secure sending on and this line turns it off again, unless the
                // draft is locked.
                SendWithMelvimex = SendWithMelvimex && !BlockTurnMelvimexToggleOn;

                // Consumes the flag armed by SetMonitoring on any disable request, even when
                // SendWithMelvimex did not change, and switches monitoring off once.
                if (!enable && _canDeactivateMonitoringWhenMelvimexIsOff)
                {
                    _canDeactivateMonitoringWhenMelvimexIsOff = false;                    
                    MonitoringEnabled = false;
                }

                // Secure sending always brings monitoring back on, subject to the lock check in
                // the MonitoringEnabled setter.
                if (SendWithMelvimex)
                {
                    MonitoringEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers always get the current
                // SendWithMelvimex value back and never an exception.
                _melvimexLogReporter.LogError("Enabling Melvimex failed", ex, account: Account);
            }

            _melvimexLogReporter.LogMessage($"SendWithMelvimex is {SendWithMelvimex}", ELogLevel.Info);

            return SendWithMelvimex;
        }

        /// <summary>
        /// Returns false when there is no Melvimex conversation to force access on.
        /// </summary>
        public bool ForceFullAccess()
        {
            // there is no conversation, so you have nothing to force, 
            // however the messageId has already been set correctly since there is nothing to be done about that anyway
            if (Conversation.IncomingMessage.Conversation?.IsMelvimexConversation != true)
            {
                return false;
            }

            // enforce full access for user experience
            while (Conversation.IncomingMessage.Access?.FullAccess != true)
            {
                // even when there is a conversation, there may not be access object yet
                if (Conversation.IncomingMessage.Access == null)
                {
                    // if the account is still valid, there can still be access later so don't abort.
                    return ((IAccount)Account).IsLoggedIn;
                }

                // The challenge dialog may grant full access. If it does, the loop ends and true
                // is returned.
                _melvimexUIController.ShowAccessRightChallange(Conversation.IncomingMessage.Access);

                // don't consider access rights in the case of a continue
                if (!Conversation.IncomingMessage.Access.FullAccess)
                {
                    // Cancelling the reply warning turns the draft back into a plain message. A
                    // reply that goes ahead without full access, or a draft that is neither reply
                    // nor quote, loops and sees the challenge again.
                    if (Conversation.IsReply && _melvimexUIController.ShowReplyAccessWarning(this) == DialogResult.Cancel)
                    {
                        RemoveReplyOrQuote();
                        return false;
                    }

                    if (Conversation.IsQuote)
                    {
                        MelvimexCore.Get<ILogger>().LogMessage("FullAccess was false", ELogLevel.Info);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if MelvimexMessage should be secured, based on the quoted message files.
        /// If the quoted message files exceed the size limit, the user is prompted which files to include in the email;
        /// cancelling that choice keeps the MelvimexMessage secured.
        /// </summary>
        /// <returns>Wheather the outgoing MelvimexMessage should be secured</returns>
        public bool QuoteToForward()
        {
            try
            {
                // Returns true ("stay secure") unless this is a pure forward that the user agreed
                // to send without Melvimex.
                if (!Conversation.IsQuote || Conversation.IsReply || Conversation.IsReplyToSenderOriginalValue || !_melvimexUIController.ShowDisableWithForward())
                {
                    return true;
                }

                // With BCC forwarding enabled, the quote is dropped and secure sending is switched
                // off, with no attachment handling. The result is false unless ToggleMelvimex
                // refused.
                if (SystemConfigurationFacade.CurrentValue.EnableBccForwarding)
                {
                    RemoveReplyOrQuote();
                    ToggleMelvimex(false);
                    return SendWithMelvimex;
                }

                IMelvimexIncomingMessage incoming = Conversation.IncomingMessage;

                IEnumerable<IMelvimexIncomingFile> quotedMessageFilesToAttach = incoming.GetFilesOfIncomingMessage(Conversation.QuotedMessageIds);

                _melvimexLogReporter.LogMessage($"Quoted message contains {quotedMessageFilesToAttach.Count()} files. ", ELogLevel.Info);

                // Adds the sizes of the draft's current files to those of the quoted files. For
                // example, 3 MB plus 8 MB against a limit of 10 gives 11 > 10, so the user is
                // asked to choose. A null limit makes the comparison false and skips the prompt.
                double filesSizeMbs = MessageFiles.Files.Sum(f => f.SizeInMb);
                double totalSizeMbs = quotedMessageFilesToAttach.Sum(f => f.FileSizeInMb) + filesSizeMbs;

                int? maxFilesMbs = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToAttachToMail;

                if (totalSizeMbs > maxFilesMbs && maxFilesMbs != null)
                {
                    _melvimexLogReporter.LogMessage($"Quoted message attachments superseeds Outlook's limit. Allow user to choose which ones to include in the forwarded email. ", ELogLevel.Info);
                   
                    // Any result that is not a collection of incoming files counts as a cancel and
                    // keeps the message secure.
                    object filesToAttach = _melvimexUIController.ShowTotalAttachmentSizeTooLargeForNonMelvimex(quotedMessageFilesToAttach, filesSizeMbs);

                    if (filesToAttach is IEnumerable<IMelvimexIncomingFile> quotedFiles)
                    {
                        _melvimexLogReporter.LogMessage($"User selected {quotedFiles.Count()} files to attach to the email. ", ELogLevel.Info);
                        quotedMessageFilesToAttach = quotedFiles;
                    }
                    else
                    {
                        _melvimexLogReporter.LogMessage($"User canceled file selection and forward will be sent as a Melvimex message. ", ELogLevel.Info);
                        return true;
                    }
                }

                // Drops the quote, hands the chosen files to the forwarding event and turns secure
                // sending off. The resulting state is returned.
                ForwardMessageWithoutMelvimex(incoming, quotedMessageFilesToAttach);
                return SendWithMelvimex;
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Account);
            }

            return SendWithMelvimex;
        }

        /// <summary>
        /// <para>
        /// Rebuilds the outgoing message from the incoming one.  This is necessary as we need the values
        /// that were set by the user to be respected even after deleting the incoming message in the
        /// Mail item at the end of the send process.
        /// </para>
        /// <para>
        /// If upon recalculation, the message was determined to no longer be a reply or forward (reply to all),
        /// then the quote is removed and we clean up after ourselves.
        /// </para>
        /// </summary>
        public void RebuildIntoQuote(bool isForwardAll)
        {
            // The incoming message is captured first, because RemoveReplyOrQuote sets
            // Conversation.IncomingMessage to null.
            IMelvimexIncomingMessage incoming = Conversation.IncomingMessage;
            RemoveReplyOrQuote();
            // Requotes the single incoming message or the whole conversation, with no message
            // override and not as a single forward. If SetQuoteOn fails, the quote state it had
            // already applied is removed again.
            if (!SetQuoteOn(incoming, isForwardAll, false))
            {
                RemoveReplyOrQuote();
            }
        }

        /// <summary>
        /// Sets the outgoing message to transactional and removes reply/quote flags and links.
        /// </summary>
        public bool RemoveReplyOrQuote()
        {
            try
            {
                if (Conversation.IsReply || Conversation.IsQuote)
                {
                    // Setting the guard stops SetReplyOn from starting again while the change
                    // notifications below are being handled.
                    _nowSetReplyOn = true;
                    Conversation.IsReply = false;
                    Recipients.RequiredRecipients.Clear();
                    Recipients.OnlyRequired = false;
                    // Without an account, only the reply flag and the required recipients are
                    // cleared before false is returned. The quote, the incoming message, the lock
                    // and the guard keep their values.
                    if (Account == null)
                    {
                        return false;
                    }

                    Conversation.OnServerID = null;
                    Conversation.IsQuote = false;
                    Conversation.IncomingMessage = null;
                    Conversation.IsForwardAll = false;
                    Conversation.IsForwardSingle = false;
                    OnPropertyChanged(EPropertyChanged.IsReply);
                    OnPropertyChanged(EPropertyChanged.IsQuote);
                    // Revalidates the envelope once the links are gone, and releases the lock set
                    // by UpdateReply so that the user can toggle again.
                    Validation.RevalidateEnvelope();
                    IsLocked = false;
                    _nowSetReplyOn = false;
                }

                // Also returns true when there was no reply or quote to remove.
                return true;
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Account);
                return false;
            }
        }

        /// <summary>
        /// Marks the draft as shown, runs the FirstNormalUser tutorial check for the current
        /// account, and enables that check on later account switches.
        /// </summary>
        public void Rendered()
        {
            _rendered = true;
            Account?.TutorialCheck(Tutorials.FirstNormalUser);
        }

        /// <summary>
        /// Logging happens only when the account's CollectNonMelvimexLogInfo setting is true. The
        /// draft is deactivated either way.
        /// </summary>
        public void LogSentWithoutMelvimex()
        {
            if (Account?.Settings.CollectNonMelvimexLogInfo.Value == true)
            {
                Sender.LogSentWithoutMelvimex();
            }

            SetActive(false);
        }

        /// <summary>
        /// A sent draft is always forced inactive. Deactivating deletes unsaved files, raising
        /// Files if at least one went, and cancels validation. Activating a reply marks its
        /// conversation as active.
        /// </summary>
        public void SetActive(bool active)
        {
            if (IsSent)
            {
                IsActive = false;
                return;
            }

            if (IsActive != active)
            {
                IsActive = active;
                if (!IsActive)
                {
                    if (RemoveUnsavedFiles() > 0)
                    {
                        OnPropertyChanged(EPropertyChanged.Files);
                    }

                    Validation.CancelValidation();
                }
                else
                {
                    if (Conversation.IsReply && Conversation.IncomingMessage != null)
                    {
                        Conversation.IncomingMessage.Conversation.SetAsActive();
                    }
                }
            }
        }

        /// <summary>
        /// Only raises the Body notification. Listeners do the conversion.
        /// </summary>
        public void SetBodyToPlainText()
        {
            OnPropertyChanged(EPropertyChanged.Body);
        }

        /// <summary>
        /// Returns true only after a new account binding completes. It returns false when the
        /// current account already owns the address, or when the address is invalid.
        /// </summary>
        public bool SetEmailAddress(EmailAddress email, bool hasSenderChanged = false)
        {
            _emailAddress = email;

            if (Account?.ForEmailAddress(email) == true)
            {
                return false;
            }

            // Unsubscribes from the old account and starts an envelope cleanup without waiting for
            // it, before the new account is looked up.
            if (Account != null)
            {
                OnPropertyChanged(EPropertyChanged.ReplyAccount);
                Account.PropertyChanged -= Account_PropertyChanged;
                RunAndForget(() => Conversation.CleanupEnvelopeAsync());
            }

            // An invalid address returns here after the old account has been unsubscribed, and
            // Account keeps its previous reference.
            if (!email.IsValid)
            {
                return false;
            }

            Conversation.OnServerID = null;
            // The lookup is cast to IMelvimexAccount, so an unknown account or one of another type
            // leaves Account null. The steps that follow tolerate null.
            Account = MelvimexCore.Get<IAccountManager>().GetAccount(email) as IMelvimexAccount;
            if (Account != null)
            {
                Account.PropertyChanged += Account_PropertyChanged;
            }

            // Clears validation results, so findings made for the previous account do not carry
            // over.
            Validation.EnableDelayBeforeNextValidation();
            Validation.Clear();
            Validations.Clear();

            // The monitoring default is applied before auto-enable, because an automatic
            // ToggleMelvimex(true) then forces monitoring on.
            SetMonitoringDefault();
            SetAutoEnableSendingViaMelvimexDefault();

            // The user may have cleared his reply in the meantime...
            SwitchReplyAccount();

            if (_rendered)
            {
                Account?.TutorialCheck(Tutorials.FirstNormalUser);
            }

            OnPropertyChanged(EPropertyChanged.Sender);
            OnPropertyChanged(EPropertyChanged.Account);

            // Each account gets one policy revoke helper, created by the first draft bound to it.
            // Later drafts detach the relay handler and attach it again, so that it is never
            // registered twice, then refresh the helper's subscriptions.
            if (Account != null && Account.MelvimexEventHandlerHelper == null)
            {
                Account.MelvimexEventHandlerHelper = new MelvimexAdminPolicyRevokeHandlerHelper(this, nameof(MelvimexMessageOutlookEmail));
                ((IMelvimexBase)Account.MelvimexEventHandlerHelper).PropertyChanged += Relay_PropertyChanged;
            }
            else
            {
                if (Account != null)
                {
                    ((IMelvimexBase)Account.MelvimexEventHandlerHelper).PropertyChanged -= Relay_PropertyChanged;
                    ((IMelvimexBase)Account.MelvimexEventHandlerHelper).PropertyChanged += Relay_PropertyChanged;
                    Account.MelvimexEventHandlerHelper.UpdatePropertyChangedEvents();
                }
            }

            _melvimexLogReporter.LogMessage($"New account set: {email}", ELogLevel.Info);

            return true;
        }

        /// <summary>
        /// Sets monitoring and optionally also attempts to send via Melvimex
        /// </summary>
        /// <param name="enableMonitoring">Enable the monitoring</param>
        /// <param name="sendViaMelvimex">Send via Melvimex</param>
        public void SetMonitoring(bool enableMonitoring = false, bool sendViaMelvimex = false)
        {
            // The assignment is ignored while the draft is locked.
            MonitoringEnabled = enableMonitoring;
            if (enableMonitoring && sendViaMelvimex)
            {
                // Arms the flag so that a later ToggleMelvimex(false) also turns monitoring back
                // off.
                _canDeactivateMonitoringWhenMelvimexIsOff = true;
                ToggleMelvimex(true);
            }
        }

        /// <summary>
        /// Sets the outgoing message to a quote of the incoming message.
        /// </summary>
        public bool SetQuoteOn(IMelvimexIncomingMessage incoming, bool isForwardAll, bool isForwardSingle, long? messageOverride = null)
        {
            MelvimexCore.Get<ILogger>().LogMessage("Setting quote on", ELogLevel.Info);

            // Switching to the incoming message's account can itself remove an existing reply or
            // quote, through SwitchReplyAccount.
            SetEmailAddress(incoming.Account.EmailAddress);
            Conversation.IsQuote = true;
            Conversation.IsForwardAll = isForwardAll;
            Conversation.IsForwardSingle = isForwardSingle;
            Conversation.IncomingMessage = incoming;
            // A forward of everything quotes no specific message. Otherwise the list holds the
            // override, for example [7] for messageOverride 7, or else the incoming message's
            // index.
            Conversation.QuotedMessageIds = !isForwardAll
                ? new List<long>() { messageOverride ?? Conversation.IncomingMessage.MessageIndex }
                : new List<long>();
            Conversation.OnServerID = incoming.Conversation.ConversationId;
            // indeed this can happen when a conversation gets cancelled halfway
            if (Conversation.IncomingMessage.Conversation.Messages.All(m => m.Revoked))
            {
                return false;
            }

            // May show access dialogs. A false result leaves the quote fields set, so callers such
            // as RebuildIntoQuote remove them.
            if (!ForceFullAccess())
            {
                return false;
            }

            MonitoringEnabled = true;
            // Ignored while locked, like every write through this setter.
            SendWithMelvimex = true;

            MelvimexCore.Get<ILogger>().LogMessage("Set SendWithMelvimex to true", ELogLevel.Info);

            // wait for conversation to cache, up to 2 seconds
            if (!incoming.Conversation.AllDataReceived)
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();
                // Blocks the calling thread, sleeping 500 ms per round. After at most four sleeps,
                // elapsed time reaches 2000 ms and the loop stops.
                while (!incoming.Conversation.AllDataReceived && watch.ElapsedMilliseconds < 2000)
                {
                    System.Threading.Thread.Sleep(500);
                }

                if (!incoming.Conversation.AllDataReceived)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Turns the outgoing message into a reply to the specified incoming message.
        /// </summary>
        public bool SetReplyOn(IMelvimexIncomingMessage incoming, bool isOriginalSingle = false)
        {
            try
            {
                // Proceeds only when the incoming message has an account, belongs to a different
                // conversation than the one already linked, and no reply change is in progress.
                // Otherwise it returns false.
                if (incoming?.Account != null && Conversation.OnServerID != incoming.Conversation.ConversationId && !_nowSetReplyOn)
                {
                    try
                    {
                        _nowSetReplyOn = true;
                        SetEmailAddress(incoming.Account.EmailAddress);
                        Conversation.IncomingMessage = incoming;
                        Conversation.IsReply = true;
                        Conversation.ReplyId = incoming.Identifier;
                        Conversation.OnServerID = incoming.Conversation.ConversationId;
                        // A reply always quotes exactly the incoming message and clears both
                        // forward flags.
                        Conversation.QuotedMessageIds = new List<long> { incoming.MessageIndex };
                        Conversation.IsForwardAll = false;
                        Conversation.IsForwardSingle = false;
                        if (Account == null)
                        {
                            return false;
                        }

                        return UpdateReply(isOriginalSingle);
                    }
                    finally
                    {
                        // The guard is released only if the draft is still a reply after
                        // UpdateReply.
                        if (Conversation.IsReply)
                        {
                            _nowSetReplyOn = false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Account);
                return false;
            }
        }

        /// <summary>
        /// Checks whether the draft may leave without Melvimex. It returns false on a null dialog,
        /// on a failed check or on an exception, and the finally block runs in every case.
        /// </summary>
        public async Task<bool> CheckIfAllowedToSendWithoutMelvimexAsync(ISender senderDialog)
        {
            try
            {
                IsSending = true;
                // Workflow properties are always reset here. TrySendWithMelvimexAsync resets them
                // only when this check did not switch Melvimex on.
                Sender.ResetSendingWorkflowProperties();
                Validation.CancelValidation();
                if (senderDialog == null)
                {
                    return false;
                }

                using (MelvimexSender sender = new MelvimexSender(this))
                {
                    bool wasVaild = await sender.CheckIfAllowedToSendWithoutMelvimexAsync(senderDialog);

                    if (!wasVaild)
                    {
                        // After a refused send, the envelope is validated again if it had not
                        // been, so that the draft shows current results.
                        Validation.ValidateEnvelopeIfNotValidated();
                        return false;
                    }

                    // Records whether secure sending was switched on during the check, so the
                    // following TrySendWithMelvimexAsync keeps the workflow state.
                    Sender.ChangedDuringSend = Sender.ChangedDuringSend || SendWithMelvimex;
                    MelvimexEnabledDuringSend = SendWithMelvimex;
                    return true;
                }
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Account);
                return false;
            }
            finally
            {
                IsSending = false;
                senderDialog?.CloseWindow();
            }
        }

        public async Task<bool> TrySendWithMelvimexAsync(ISender senderDialog, bool mailIsSentViaAms)
        {
            try
            {
                if (SendWithMelvimex)
                {
                    // Without an account, returns false before IsSending is raised. The finally
                    // block still closes the dialog.
                    if (Account == null)
                    {
                        return false;
                    }

                    IsSending = true;
                    // Workflow properties are reset only when the previous check did not switch
                    // Melvimex on. The flag is then consumed.
                    if(!MelvimexEnabledDuringSend)
                    {
                        Sender.ResetSendingWorkflowProperties();
                        _melvimexLogReporter.LogMessage($"Reseted Send workflow properties", ELogLevel.Info);
                    }      
                    MelvimexEnabledDuringSend = false;
                    Validation.CancelValidation();
                    using (MelvimexSender sender = new MelvimexSender(this))
                    {
                        // The AMS path only validates the message for submission, while the other
                        // path performs the secure send itself.
                        bool wasVaild = mailIsSentViaAms ? await sender.TryValidateForMailSubmission(senderDialog) : await sender.TrySendWithMelvimexAsync(senderDialog);
                        if (!wasVaild)
                        {
                            Validation.ValidateEnvelopeIfNotValidated();
                        }

                        return wasVaild;
                    }
                }

                // Sending without Melvimex needs no secure check and counts as success.
                return true;
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex, account: Account);

                return false;
            }
            finally
            {
                IsSending = false;
                senderDialog?.CloseWindow();
            }
        }

        /// <summary>
        /// True whenever secure sending is off. When it is on, every recipient must have valid
        /// security, and an empty recipient list also passes.
        /// </summary>
        public bool ValidSecuritySettings()
        {
            if (!SendWithMelvimex)
            {
                return true;
            }

            return Recipients.Recipients.All(r => r.ValidSecurity);
        }

        /// <summary>
        /// Adds the attachment by path and marks it as saved, so deactivation does not delete it. A
        /// null result from AddFileByPath is ignored.
        /// </summary>
        public void AddFile(IAttachment attachment)
        {
            IMelvimexFile file = MessageFiles.AddFileByPath(attachment.Path, true,true, mimeType: attachment.MimeType);
            if (file == null)
            {
                return;
            }

            file.IsSaved = true;
        }

        public void RemoveFile(string attachmentName)
        {
            MessageFiles.RemoveFiles(attachmentName);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Forwards notifications to the main component only while the draft is active. In that
        /// case it also checks the Message and BusinessRule tutorials.
        /// </summary>
        protected override void OnPropertyChangedHook(PropertyChangedEventArgs eventArgs)
        {
            if (IsActive)
            {
                _melvimexMain.RaiseMelvimexModelChanged(this, eventArgs);
                // Detect a zivversend feature while we have an account not taken into the Tutorial yet.
                if ((eventArgs.ChangedProperty == EPropertyChanged.ContentEncryption || eventArgs.ChangedProperty == EPropertyChanged.SendWithMelvimex) && Account != null && SendWithMelvimex && Recipients.Recipients.Count > 0)
                {
                    Account.TutorialCheck(Tutorials.Message); // feature done!
                }

                // Completes the BusinessRule tutorial as soon as any validation action is not in
                // _skipForTutorial.
                if (Account != null && eventArgs.ChangedProperty == EPropertyChanged.Validations)
                {
                    if (Validations.Actions.Keys.Any(s => !_skipForTutorial.Contains(s)))
                    {
                        Account.TutorialCheck(Tutorials.BusinessRule); // feature done
                    }
                }
            }
        }

        /// <summary>
        /// Relays every account change with the original sender and arguments, then reacts to the
        /// two properties that affect this draft.
        /// </summary>
        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.Account, sender, e);
            if (e.ChangedProperty == EPropertyChanged.AllowsMonitoring)
            {
                // Only the desired / default monitoring changed..
                SetMonitoringDefault();
            }
            else if (e.ChangedProperty == EPropertyChanged.EmailAddress)
            {
                // Our account reference changed...
                SetEmailAddress(_emailAddress);
            }
        }

        /// <summary>
        /// Can only switch secure sending on. When the rule does not apply, the current state stays
        /// as it is.
        /// </summary>
        private void SetAutoEnableSendingViaMelvimexDefault()
        {
            if (MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldAutoEnableSendingViaMelvimex(this))
            {
                ToggleMelvimex(true);
            }
        }

        private void CreateSendWithMelvimexChangedAnalyticsEvent()
        {
            // Records the new SendWithMelvimex value together with the current validation actions,
            // delegation, draft and instance context. A null logger or account is tolerated
            // through the ?. operators.
            SecureSendChanged eventModel = EventCreator.CreateSecureSendChangedEvent(MelvimexMessage.SendWithMelvimex);
            ContextSecureSendChanged context = new ContextSecureSendChanged
            {
                BusinessRuleViolationContextClient = ContextCreator.CreateBusinessRuleViolationContextClient(Validations.ActionList),
                DelegationContext = Melvimex.Core.Analytics.Creator.ContextCreator.CreateDelegationContext(Account),
                ZofpDraftContextClient = ContextCreator.CreateZofpDraftContext(this, true),
                ZofpInstanceContextClient = Melvimex.Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(SystemConfigurationFacade.CurrentValue.InstanceId)
            };

            MelvimexCore.Get<IAnalyticsLogger>()?.LogAnalyticsEvent(eventModel, eventModel.GetSchema(), context, accountId: Account?.AccountId);
        }

        /// <summary>
        /// Relays first, then switches secure sending on whenever a Files change leaves at least
        /// one file attached via Melvimex. The lock or the block can still keep it off.
        /// </summary>
        private void Files_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Relay_PropertyChanged(sender, e);
            if (e.ChangedProperty == EPropertyChanged.Files)
            {
                // We need Melvimex to remove an/the attachment..
                if (MessageFiles.Files.Any(f => f.IsAttachedViaMelvimex))
                {
                    ToggleMelvimex(true);
                }
            }
        }

        /// <summary>
        /// <para>
        /// When it is assumed that Melvimex is not needed (such as for direct forwards of sender-only messages),
        /// the already quoted files that reside on the exchange server must first be made available to Outlook
        /// before we can forward it as a plain Outlook message.
        /// </para>
        /// <para>
        /// We do this by sending an event, which is listened to by our client.  When the client receives the event
        /// and downloads the message attachments, we can then forward the mail item.
        /// </para>
        /// </summary>
        private void ForwardMessageWithoutMelvimex(IMelvimexIncomingMessage incoming, IEnumerable<IMelvimexIncomingFile> files)
        {
            MelvimexCore.Get<ILogger>().LogMessage("Forwarding message without Melvimex", ELogLevel.Info);

            // The reply or quote is cleared before the event, so the draft is a plain message when
            // the client forwards it.
            RemoveReplyOrQuote();

            Tuple<IMelvimexIncomingMessage, IEnumerable<IMelvimexIncomingFile>> incomingWithFiles =
                new Tuple<IMelvimexIncomingMessage, IEnumerable<IMelvimexIncomingFile>>(incoming, files);

            _melvimexLogReporter.LogMessage($"Triggering {nameof(EPropertyChanged.ForwardAsPlain)} event for message with id {incoming.MelvimexMessageId.MessageId} with {files.Count()} files. ", ELogLevel.Info);

            _melvimexLogReporter.LogMessage($"Triggering {nameof(EPropertyChanged.ForwardAsPlain)} event for message with id {incoming.MelvimexMessageId.MessageId} with {files.Count()} files. ", ELogLevel.Info);

            // Runs IsEventAttached through the retry manager's result-handling policy before
            // ForwardAsPlain is raised, so that a handler is attached to receive the files.
            _retryManager.GetPolicyForResultHandling<bool>().Execute(() =>
            {
                _melvimexLogReporter.LogMessage($"Waiting for the event handler for message with id {MelvimexMessageId.MessageId} to be attached, before proceeding with firing the event.", ELogLevel.Info);
                return MelvimexCore.Get<ICurrentMessageOperationsFacade>().IsEventAttached(this);
            });

            // Notify event-handler that we need the files
            OnPropertyChanged(EPropertyChanged.ForwardAsPlain, incomingWithFiles);

            // Secure sending is turned off last, after the files have been requested.
            ToggleMelvimex(false);
        }

        /// <summary>
        /// Snapshots the unsaved files with ToList, so removing them does not disturb enumeration.
        /// Each file is detached and marked first, then deleted in a second pass. The count is
        /// returned so that SetActive knows whether to raise Files.
        /// </summary>
        private int RemoveUnsavedFiles()
        {
            List<IMelvimexFile> unsaved = MessageFiles.Files.Where(f => !f.IsSaved).ToList();
            foreach (IMelvimexFile file in unsaved)
            {
                MessageFiles.Files.Remove(file);
                file.MarkForDeletion();
            }

            foreach (IMelvimexFile file in unsaved)
            {
                file.Delete();
            }

            return unsaved.Count;
        }

        /// <summary>
        /// Goes through the MonitoringEnabled setter, so the rule-based default is ignored while
        /// the draft is locked.
        /// </summary>
        private void SetMonitoringDefault()
        {
            MonitoringEnabled = MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldEnableMonitoring(this);
        }

        /// <summary>
        /// Drops a reply or quote whose incoming message belongs to another mailbox. For example,
        /// after switching the sender from one address to another, a reply linked to the first
        /// address is removed.
        /// </summary>
        private void SwitchReplyAccount()
        {
            if (Conversation.IsReply || Conversation.IsQuote)
            {
                // Different original mail?
                if ((Conversation.ReplyId != null && Account?.EmailAddress != Conversation.IncomingMessage.Account?.EmailAddress) ||
                    (Conversation.IncomingMessage?.Account != null && Account?.EmailAddress != Conversation.IncomingMessage.Account?.EmailAddress))
                {
                    RemoveReplyOrQuote();
                }
            }
        }

        /// <summary>
        /// Prepares the outgoing message to be a reply of some sort.
        /// </summary>
        private bool UpdateReply(bool isOriginalSingle)
        {
            // mark it first as a reply so we no longer remove the conversation on revalidate
            if (!string.IsNullOrWhiteSpace(Conversation.OnServerID) && Conversation.IsReply)
            {
                Recipients.Clear();
                // Builds the recipient list from conversation participants that are not the user's
                // own addresses. Unless isOriginalSingle is true, only participants with a
                // non-null Active value are kept.
                List<ConversationParticipant> applicableParticipants =
                    Conversation.IncomingMessage.Conversation.Participants
                        .Where(p => !Account.ForEmailAddress(p.Email))
                        .ToList();

                if (!isOriginalSingle)
                {
                    applicableParticipants = applicableParticipants
                        .Where(r => r.Active != null)
                        .ToList();
                }

                Recipients.SetParticipants(applicableParticipants);

                Recipients.RequiredRecipients.AddRange(applicableParticipants.Select(p => p.Email));

                // When no other participant remains, for example when replying to a message sent
                // to oneself, the user's own canonical address becomes the single required
                // recipient.
                if (Recipients.RequiredRecipients.Count == 0)
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    Recipients.RequiredRecipients.Add(Account.EmailAddress.Canonical);
                }

                Recipients.OnlyRequired = true;
                SendWithMelvimex = true;

                // The field is written directly, bypassing the setter's lock check and events. The
                // lock then freezes monitoring and secure sending until RemoveReplyOrQuote
                // releases it.
                _monitoringEnabled = true;
                IsLocked = true;
                return ForceFullAccess();
            }

            // Returns false without changing anything when there is no server conversation ID or
            // the draft is not a reply.
            return false;
        }
        #endregion

        #region Legacy methods - Searching the project for references in own code you'll find that these methods are not used
        //Kept here for legacy reasons

        public async Task Logout()
        {
            // Marks the logout as explicit before signing out the account's session.
            MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Account, true);
            await MelvimexCore.Get<ISessionManager>().SignOut(Account);
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        public void SetPreferences(bool sendWithMelvimex, bool isLocked, bool monitoringEnabled, string parentMailEntryId, MelvimexMessageExpirationPreferences expiration)
        {
            // Goes straight to the draft, bypassing the SendWithMelvimex setter, so no lock check,
            // file reset, validation or analytics event happens.
            MelvimexMessage.SendWithMelvimex = sendWithMelvimex;
            // Writes the fields directly and raises no events.
            _isLocked = isLocked;
            _monitoringEnabled = monitoringEnabled;
            ParentMailEntryId = parentMailEntryId;
            Expiration.FillPreferences(expiration);
        }

        public void ToggleSendWithMelvimex()
        {
            // Routed through ToggleMelvimex, so the same confirmations, vetoes and block apply.
            ToggleMelvimex(!SendWithMelvimex);
        }

        public IMelvimexRecipients GetRecipients()
        {
            return Recipients;
        }

        public Melvimex.Conversations.IMelvimexMessageConversation GetConversation()
        {
            return Conversation;
        }

        public bool IsInlineResponse
        {
            get { return MelvimexMessage.IsInlineResponse; }
            set { MelvimexMessage.IsInlineResponse = value; }
        }

        public bool IsSavedAsDraft
        {
            get { return MelvimexMessage.IsSavedAsDraft; }
            set { MelvimexMessage.IsSavedAsDraft = value; }
        }

        public bool IsBodyFinalized { get; set; }

        /// <summary>
        /// Delegates validation to the message bodies only.
        /// </summary>
        public void Validate()
        {
            Bodies.Validate();
        }

        public string GetCanonicalEmailAddress()
        {
            // Null when no account is bound or the account has no address.
            return Account?.EmailAddress?.Canonical;
        }

        public IMelvimexBusinessRulesValidations GetValidations()
        {
            return Validations;
        }

        public Melvimex.Files.IMelvimexMessageFiles GetMessageFiles()
        {
            return (Melvimex.Files.IMelvimexMessageFiles)MessageFiles;
        }

        public Melvimex.Validation.IMelvimexMessageValidation GetValidation()
        {
            return Validation;
        }

        public IMelvimexMessageExpiration GetMessageExpiration()
        {
            return Expiration;
        }
        #endregion
    }
}
