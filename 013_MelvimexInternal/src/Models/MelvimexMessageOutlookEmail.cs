/*
 * Holds the secure-sending state of one outgoing draft e-mail and connects a draft message to
 * child components for bodies, recipients, files, sender, validation, conversation and expiration,
 * relaying their change events as its own. Three flags work together: SendWithMelvimex,
 * MonitoringEnabled and IsLocked. While locked, neither of the first two can change. File changes
 * can force secure sending on, and ToggleMelvimex decides when it may be turned off.
 * SetEmailAddress binds an account, resets validation and defaults, and drops a reply or quote
 * that belongs to another account. SetReplyOn and SetQuoteOn fill the conversation state and then
 * require full access. The two async send checks each create a MelvimexSender and hold IsSending
 * only for their duration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Message;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Core.Message.Model.Contracts;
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

namespace Melvimex.Internal.Models;

[Obsolete("Use Melvimex.Messages.IMelvimexDraftMessage instead.")]
public class MelvimexMessageOutlookEmail : LegacyMelvimexMessageBase<IMelvimexDraftMessage>, IMelvimexMessageOutlookEmail
{
    /// <summary>
    /// Action descriptions that must not trigger the business-rule tutorial. OnPropertyChangedHook
    /// fires that tutorial only when some validation action key is missing from this list, compared
    /// as strings.
    /// </summary>
    private static readonly List<string> _skipForTutorial
        = new List<string>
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

    private bool _deferredDeliveryTimeSet;
    /// <summary>
    /// Last address passed to SetEmailAddress, kept so Account_PropertyChanged can apply the same
    /// address again when the account reports an address change.
    /// </summary>
    private EmailAddress _emailAddress;
    /// <summary>
    /// While true, the MonitoringEnabled and SendWithMelvimex setters do nothing. UpdateReply sets
    /// it and RemoveReplyOrQuote clears it.
    /// </summary>
    private bool _isLocked;
    private bool _isSaved;
    private bool _isSending;
    private bool _isSent;
    private bool _monitoringEnabled;
    /// <summary>
    /// Guard for reply set-up and removal. SetReplyOn does nothing while it is true, and
    /// RemoveReplyOrQuote raises it while it clears the conversation.
    /// </summary>
    private bool _nowSetReplyOn;
    /// <summary>
    /// Set by Rendered. Once it is true, every later account switch repeats the first-user tutorial
    /// check.
    /// </summary>
    private bool _rendered;
    /// <summary>
    /// Armed by SetMonitoring when monitoring and secure sending are both requested.
    /// ToggleMelvimex(false) uses it once, clearing it and switching monitoring off with secure
    /// sending.
    /// </summary>
    private bool _canDeactivateMonitoringWhenMelvimexIsOff;
    private bool _blockTurnMelvimexToggleOn;

    /// <summary>
    /// Account stays null until SetEmailAddress runs, so account-dependent members such as
    /// IsEnabled and the send checks treat the draft as having no account.
    /// </summary>
    public MelvimexMessageOutlookEmail(MelvimexMessageId melvimexMessageId, bool sendWithMelvimex = false)
    {
        // Assigned on the draft message directly, so none of the SendWithMelvimex setter's side
        // effects run here.
        MelvimexMessage = new MelvimexDraftMessage(melvimexMessageId)
        {
            SendWithMelvimex = sendWithMelvimex
        };

        // Monitoring starts on, but the first SetEmailAddress call replaces this with the
        // rule-based default from SetMonitoringDefault.
        _monitoringEnabled = true;
        _isLocked = false;
        _isSent = false;
        _isSaved = false;
        IsActive = false;
        _nowSetReplyOn = false;

        _canDeactivateMonitoringWhenMelvimexIsOff = false;
        _isSending = false;
        _rendered = false;

        // Each component is given this model as its owner, and its change events are forwarded
        // through the relay handler, so listeners of this model also see child changes.
        Validations = new MelvimexValidations(this);
        ((IMelvimexBase)Validations).PropertyChanged += Relay_PropertyChanged;

        HumanErrorDetection = new MelvimexHumanErrorDetection(this);
        HumanErrorDetection.PropertyChanged += Relay_PropertyChanged;

        Bodies = new MelvimexMessageBodies(this);
        ((MelvimexMessageBodies)Bodies).PropertyChanged += Relay_PropertyChanged;

        Recipients = new MelvimexMessageRecipients(this);
        ((IMelvimexBase)Recipients).PropertyChanged += Relay_PropertyChanged;

        // File changes go through Files_PropertyChanged, so adding a Melvimex attachment can switch
        // secure sending on.
        MessageFiles = new MelvimexMessageFiles(this);
        ((IMelvimexBase)MessageFiles).PropertyChanged += Files_PropertyChanged;

        Sender = new MelvimexMessageSender(this);
        ((IMelvimexBase)Sender).PropertyChanged += Relay_PropertyChanged;

        Validation = new MelvimexMessageValidation(this);
        ((IMelvimexBase)Validation).PropertyChanged += Relay_PropertyChanged;

        Conversation = new MelvimexMessageConversation(this);
        ((IMelvimexBase)Conversation).PropertyChanged += Relay_PropertyChanged;

        Expiration = new MelvimexMessageExpiration((IMelvimexMessageOutlookEmail)this);
        Expiration.PropertyChanged += Relay_PropertyChanged;
    }

    public IMelvimexAccount Account { get; private set; }

    /// <summary>
    /// Returns the same object as Account, seen through the IAccount interface, and so is null
    /// before an address is set.
    /// </summary>
    public IAccount GetAccount()
    {
        return Account;
    }

    public IMelvimexMessageBody Bodies { get; }

    /// <summary>
    /// Counts recipients only; no validation result is consulted.
    /// </summary>
    public bool CanTrySend => Recipients.Recipients.Count > 0;

    public IMelvimexMessageConversation Conversation { get; }

    public bool DeferredDeliveryTimeSet
    {
        get => _deferredDeliveryTimeSet;

        set
        {
            // Ignored while not sending with Melvimex. Only setting it to true raises a
            // notification; clearing it is silent.
            if (_deferredDeliveryTimeSet != value && SendWithMelvimex)
            {
                _deferredDeliveryTimeSet = value;

                if (value)
                {
                    OnPropertyChanged(EPropertyChanged.IDeferredDeliveryTimeSet);
                }
            }
        }
    }

    public MelvimexMessageExpiration Expiration { get; }

    public IMelvimexMessageFiles MessageFiles { get; }

    public MelvimexHumanErrorDetection HumanErrorDetection { get; }

    public bool IsActive { get; private set; }

    public bool IsBeeingSent { get; private set; }

    /// <summary>
    /// False when no account is bound, because the null-coalescing fallback is false.
    /// </summary>
    public bool IsEnabled => Account?.IsValidAccount ?? false;

    public bool IsReplyOrQuote => Conversation.IsReply || Conversation.IsQuote;
    public bool IsReply => Conversation.IsReply;
    public bool IsQuote => Conversation.IsQuote;

    /// <summary>
    /// A draft counts as highly confidential only while secure sending is off; turning secure
    /// sending on clears this flag even when the recipients still qualify.
    /// </summary>
    public bool IsHighlyConfidentialMessage
        => Recipients.ConsiderAsHighlyConfidential && !SendWithMelvimex;

    public bool IsLocked { get => _isLocked; private set => _isLocked = value; }
    public bool IsPreferencesSaved { get; set; }

    /// <summary>
    /// Setting true marks every file currently attached as saved. Setting false leaves the files'
    /// flags alone, so Delete clears them itself.
    /// </summary>
    public bool IsSaved
    {
        get => _isSaved;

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
    /// Raises IsSending only on an actual change. Both send checks set it true and reset it in
    /// their finally blocks.
    /// </summary>
    public bool IsSending
    {
        get => _isSending;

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
        get => _isSent;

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

    public string MessageSignature { private get; set; }

    /// <summary>
    /// Ignored while locked. Switching monitoring off silently removes all files. A real change
    /// raises both MonitoringEnabled and ForceMonitoringEnabled. UpdateReply and SetPreferences
    /// write the backing field directly, which skips all of this.
    /// </summary>
    public bool MonitoringEnabled
    {
        get => _monitoringEnabled;

        protected set
        {
            if (_monitoringEnabled != value && !_isLocked)
            {
                _monitoringEnabled = value;

                if (!value)
                {
                    MessageFiles.RemoveAllSilent();
                }

                OnPropertyChanged(EPropertyChanged.MonitoringEnabled);
                OnPropertyChanged(EPropertyChanged.ForceMonitoringEnabled);
            }
        }
    }

    public IMelvimexMessageRecipients Recipients { get; }

    public string ParentMailEntryId { get; set; }

    public bool SendConfirmationValid { get; set; }

    public IMelvimexMessageSender Sender { get; }

    public bool MailCanceledWhileSending { get; set; }

    /// <summary>
    /// Ignored while locked or unchanged. Turning it on resets embedded files and validates the
    /// envelope unless the recipients are highly confidential. In both directions an analytics
    /// event is logged before SendWithMelvimex is raised.
    /// </summary>
    public bool SendWithMelvimex
    {
        get => MelvimexMessage.SendWithMelvimex;

        set
        {
            if (MelvimexMessage.SendWithMelvimex != value && !_isLocked)
            {
                MelvimexMessage.SendWithMelvimex = value;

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

    public Interfaces.IMelvimexMessageValidation Validation { get; }

    public IMelvimexValidations Validations { get; }

    public bool MelvimexEnabledAutomatically { get; set; }

    public bool MelvimexEnabledDuringSend { get; private set; }

    public bool SecureSendingTurnedOffManually
    {
        get => MelvimexMessage.SecureSendingTurnedOffManually;
        set => MelvimexMessage.SecureSendingTurnedOffManually = value;
    }

    /// <summary>
    /// The field is assigned before ToggleMelvimex runs, so the check inside it sees the block and
    /// removes Melvimex attachments without asking the user.
    /// </summary>
    public bool BlockTurnMelvimexToggleOn
    {
        // Turning the block on while secure sending is on forces ToggleMelvimex(false), which
        // removes Melvimex attachments without a prompt. The partial-success notification is
        // raised on any change, on or off.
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

                OnPropertyChanged(EPropertyChanged.IShowPartialSuccessIndicationInBar);
            }
        }
    }

    public KeyValuePair<string, string> MSIPLabel { get; set; }

    /// <summary>
    /// Returns the start of each non-overlapping match, because the search resumes after the whole
    /// match. For example, "abab" with "ab" gives [0, 2], and "aaa" with "aa" gives only [0]. A
    /// null or empty string returns null rather than an empty list.
    /// </summary>
    public static List<int> AllIndexesOf(string str, string value)
    {
        if (!string.IsNullOrEmpty(str))
        {
            List<int> indexes = new List<int>();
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
    /// Unlike IsSending, this raises IsBeingSent on every call, even when the value does not
    /// change.
    /// </summary>
    public void SetSendState(bool isBeingSent)
    {
        IsBeeingSent = isBeingSent;

        OnPropertyChanged(EPropertyChanged.IsBeingSent);
    }

    /// <summary>
    /// StopPropertyUpdates stays set while the children are torn down and is reset at the end.
    /// </summary>
    public override async Task Close()
    {
        StopPropertyUpdates = true;

        await base.Close();

        // Errors from cancelling or closing validation are swallowed so that files, recipients and
        // the envelope are still cleaned up.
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

        // Files and recipients are closed one by one before their collections are emptied.
        MessageFiles.Files.Clear();

        foreach (IMelvimexRecipient r in Recipients.Recipients)
        {
            await (r as MelvimexRecipient).Close();
        }

        Recipients.Clear();

        // The server envelope is cleaned up only for unsaved drafts; a saved draft keeps it.
        if (!IsSaved)
        {
            await Conversation.CleanupEnvelopeAsync();
        }

        StopPropertyUpdates = false;
    }

    /// <summary>
    /// Files are marked unsaved and IsSaved is cleared first, so the Close call below also runs the
    /// envelope cleanup.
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

    public void RemoveUnsavedFiles()
    {
        _melvimexLogReporter.LogMessage("RemoveUnsavedFiles called");
        // ToList takes a snapshot, so files can be removed from the live collection inside the
        // loop.
        var notSavedFiles = MessageFiles.Files.Where(f => !f.IsSaved).ToList();
        _melvimexLogReporter.LogMessage($"Found {notSavedFiles.Count} unsaved files to delete");

        // Every unsaved file is first taken off the list and marked. Deletion runs in a second
        // pass after all removals.
        foreach (var notSavedFile in notSavedFiles)
        {
            _melvimexLogReporter.LogMessage(
                $"Removing file: {notSavedFile.Identifier?.Name ?? "unknown"} (IsSaved: {notSavedFile.IsSaved})");
            MessageFiles.Files.Remove(notSavedFile);
            notSavedFile.MarkForDeletion();
        }

        foreach (var notSavedFile in notSavedFiles)
        {
            notSavedFile.Delete();
        }

        // Files is raised only when something was removed.
        if (notSavedFiles.Count > 0)
        {
            _melvimexLogReporter.LogMessage("Triggering Files property changed event");
            OnPropertyChanged(EPropertyChanged.Files);
        }
        else
        {
            _melvimexLogReporter.LogMessage("No unsaved files found to remove");
        }
    }

    /// <summary>
    /// Returns the state secure sending ends up in, which can differ from the requested one.
    /// Turning it off with attachments added through Melvimex needs the user's consent unless the
    /// toggle is blocked. If the user declines, nothing changes. An ending sign session can also
    /// keep secure sending on. Exceptions are logged and the current state is returned.
    /// </summary>
    public bool ToggleMelvimex(bool enable)
    {
        try
        {
            // When the requested state already holds, the whole consent and session block is
            // skipped, but the block and monitoring rules below still apply.
            if (SendWithMelvimex != enable)
            {
                if (SendWithMelvimex)
                {
                    // Turning off while Melvimex attachments are present removes them when the
                    // toggle is blocked or the user agrees; otherwise the call stops and keeps the
                    // current state.
                    if (MessageFiles.Files.Any(f => f.IsAttachedViaMelvimex))
                    {
                        if (BlockTurnMelvimexToggleOn || _melvimexUIController.ShowDisableWithAttachments(
                                MessageFiles.Files.Count(f => f.IsAttachedViaMelvimex)))
                        {
                            MessageFiles.Files
                                .Where(f => f.IsAttachedViaMelvimex)
                                .Map(f => f.RemoveFromMessage());
                        }
                        else
                        {
                            return SendWithMelvimex;
                        }
                    }
                }

                // While a sign session is ending, secure sending stays on and the rest of the
                // method is skipped.
                if (SendWithMelvimex && MelvimexCore.Get<ISignSessionValidator>()
                        .EvaluateEndingSession(MelvimexMessageId.MessageId))
                {
                    return SendWithMelvimex;
                }

                // The setter does nothing while locked, so the returned value is the state
                // actually reached.
                SendWithMelvimex = enable;
            }

            // The block wins even when no change was requested. For example, enable=true with the
            // block set turns secure sending on above and off again here, and the call returns
            // false.
            SendWithMelvimex &= !BlockTurnMelvimexToggleOn;

            // Monitoring is switched off only when SetMonitoring armed the flag, and only once.
            if (!enable && _canDeactivateMonitoringWhenMelvimexIsOff)
            {
                _canDeactivateMonitoringWhenMelvimexIsOff = false;
                MonitoringEnabled = false;
            }

            // Secure sending always brings monitoring back on, unless the lock stops the setter.
            if (SendWithMelvimex)
            {
                MonitoringEnabled = true;
            }
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogError("Enabling Melvimex failed", ex, account: Account);
        }

        _melvimexLogReporter.LogMessage($"SendWithMelvimex is {SendWithMelvimex}");
        return SendWithMelvimex;
    }

    /// <summary>
    /// Returns false for conversations not held on Melvimex. Otherwise it repeats the access
    /// challenge until full access is granted. With no access data at all, the login state decides.
    /// A cancelled reply warning drops the reply, and a quote without full access gives up. A reply
    /// whose warning is not cancelled loops back to another challenge.
    /// </summary>
    public bool ForceFullAccess()
    {
        // Comparing with true also covers a null conversation, which returns false.
        if (Conversation.IncomingMessage.Conversation?.IsMelvimexConversation != true)
        {
            return false;
        }

        while (Conversation.IncomingMessage.Access?.FullAccess != true)
        {
            if (Conversation.IncomingMessage.Access == null)
            {
                return Account.IsLoggedIn;
            }

            // The challenge dialog is given the access object; the loop then reads FullAccess from
            // it again.
            _melvimexUIController.ShowAccessRightChallange(Conversation.IncomingMessage.Access);

            if (!Conversation.IncomingMessage.Access.FullAccess)
            {
                if (IsReply && _melvimexUIController.ShowReplyAccessWarning(this) == DialogResult.Cancel)
                {
                    RemoveReplyOrQuote();
                    return false;
                }

                if (Conversation.IsQuote)
                {
                    MelvimexCore.Get<ILogger>().LogMessage("FullAccess was false");
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns whether the draft stays a secure message. Nothing changes when it is not a quote,
    /// when it is a reply or reply-to-sender, or when the user declines to forward outside Melvimex.
    /// </summary>
    public bool QuoteToForward()
    {
        try
        {
            if (!Conversation.IsQuote ||
                IsReply ||
                Conversation.IsReplyToSenderOriginalValue ||
                !_melvimexUIController.ShowDisableWithForward())
            {
                return true;
            }

            // When BCC forwarding is configured, the quote is dropped and secure sending is
            // switched off without any attachment handling.
            if (SystemConfigurationFacade.CurrentValue.EnableBccForwarding)
            {
                RemoveReplyOrQuote();
                ToggleMelvimex(false);
                return SendWithMelvimex;
            }

            var incomingMessage = Conversation.IncomingMessage;
            var quotedMessageFiles = incomingMessage.GetFilesOfIncomingMessage(Conversation.QuotedMessageIds);
            _melvimexLogReporter.LogMessage($"Quoted message contains {quotedMessageFiles.Count()} files. ");

            // Sizes are summed in MB. For example, 15 MB of quoted files plus 10 MB already
            // attached makes 25 MB, which exceeds a 20 MB limit and opens the selection dialog. A
            // null limit makes the comparison false, and the dialog is skipped.
            var emailFilesSize = MessageFiles.Files.Sum(f => f.SizeInMb);
            var totalSize = quotedMessageFiles.Sum(f => f.FileSizeInMb) + emailFilesSize;
            var maxSizeInMb = SystemConfigurationFacade.CurrentValue?.MaxSizeForAttachmentsToAttachToMail;
            
            if (totalSize > maxSizeInMb)
            {
                _melvimexLogReporter.LogMessage(
                    "Quoted message attachments superseeds Outlook's limit. Allow user to choose which ones to include in the forwarded email. ");
                var includedFiles = _melvimexUIController.ShowTotalAttachmentSizeTooLargeForNonMelvimex(
                    quotedMessageFiles, emailFilesSize);

                // Any non-null file sequence returned replaces the quoted file list. Any other
                // result keeps the secure quote and returns true.
                switch (includedFiles)
                {
                    case IEnumerable<IMelvimexIncomingFile> files:
                        _melvimexLogReporter.LogMessage(
                            $"User selected {files.Count()} files to attach to the email. ");
                        quotedMessageFiles = files;
                        break;

                    default:
                        _melvimexLogReporter.LogMessage(
                            "User canceled file selection and forward will be sent as a Melvimex message. ");
                        return true;
                }
            }

            // Reached either without a size problem or with the files the user chose.
            ForwardMessageWithoutMelvimex(incomingMessage, quotedMessageFiles);

            return SendWithMelvimex;
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogException(ex, account: Account);
        }

        return SendWithMelvimex;
    }

    public void RebuildIntoQuote(bool isForwardAll)
    {
        // The incoming message is captured first, because RemoveReplyOrQuote sets
        // Conversation.IncomingMessage to null.
        var incomingMessage = Conversation.IncomingMessage;

        RemoveReplyOrQuote();

        // A failed quote set-up, whether from revoked messages, refused access or incomplete data,
        // is cleared again so no partial quote remains.
        if (!SetQuoteOn(incomingMessage, isForwardAll, false))
        {
            RemoveReplyOrQuote();
        }
    }

    public bool RemoveReplyOrQuote()
    {
        try
        {
            // Returns true without changes when the draft is neither a reply nor a quote.
            if (IsReply || Conversation.IsQuote)
            {
                _nowSetReplyOn = true;
                Conversation.IsReply = false;
                Recipients.RequiredRecipients.Clear();
                Recipients.OnlyRequired = false;

                // Without an account it returns false here, before the quote fields, the lock and
                // _nowSetReplyOn are reset.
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

                // The envelope is revalidated because it was built for the removed conversation.
                Validation.RevalidateEnvelope();

                // Unlocks the lock that UpdateReply set, so secure sending and monitoring can be
                // changed again.
                IsLocked = false;
                _nowSetReplyOn = false;
            }

            return true;
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogException(ex, account: Account);
            return false;
        }
    }

    public void Rendered()
    {
        _rendered = true;
        Account?.TutorialCheck(Tutorials.FirstNormalUser);
    }

    /// <summary>
    /// Sender logging depends on the account setting; after it, the draft is deactivated, which
    /// also removes unsaved files.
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
    /// A sent draft is forced inactive and never reactivated. Deactivation removes unsaved files
    /// and cancels validation, and activating a reply marks its incoming conversation active.
    /// OnPropertyChangedHook forwards changes only while active.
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
                RemoveUnsavedFiles();
                Validation.CancelValidation();
            }
            else
            {
                if (IsReply && Conversation.IncomingMessage != null)
                {
                    Conversation.IncomingMessage.Conversation.SetAsActive();
                }
            }
        }
    }

    /// <summary>
    /// Changes no state here; it only raises Body.
    /// </summary>
    public void SetBodyToPlainText()
    {
        OnPropertyChanged(EPropertyChanged.Body);
    }

    /// <summary>
    /// Returns false when the address already belongs to the bound account, which changes nothing,
    /// or when the address is invalid. A switch announces ReplyAccount, detaches from the old
    /// account and starts envelope cleanup without awaiting it.
    /// </summary>
    public bool SetEmailAddress(EmailAddress email, bool hasSenderChanged = false)
    {
        _emailAddress = email;

        if (Account?.ForEmailAddress(email) == true)
        {
            return false;
        }

        if (Account != null)
        {
            OnPropertyChanged(EPropertyChanged.ReplyAccount);
            Account.PropertyChanged -= Account_PropertyChanged;
            RunAndForget(() => Conversation.CleanupEnvelopeAsync());
        }

        if (!email.IsValid)
        {
            return false;
        }

        // The server conversation id is cleared before the new account is looked up. The lookup
        // yields null when the manager has no account for the address or returns another type.
        Conversation.OnServerID = null;
        Account = MelvimexCore.Get<IAccountManager>().GetAccount(email) as IMelvimexAccount;

        if (Account != null)
        {
            Account.PropertyChanged += Account_PropertyChanged;
        }

        // Validation state is reset before the defaults are recomputed, because the monitoring and
        // auto-enable rules evaluate this model with the new account.
        Validation.EnableDelayBeforeNextValidation();
        Validation.Clear();
        Validations.Clear();
        SetMonitoringDefault();
        SetAutoEnableSendingViaMelvimexDefault();
        // Drops a reply or quote whose incoming message belongs to a different account.
        SwitchReplyAccount();

        if (_rendered)
        {
            Account?.TutorialCheck(Tutorials.FirstNormalUser);
        }

        OnPropertyChanged(EPropertyChanged.Sender);
        OnPropertyChanged(EPropertyChanged.Account);

        // One helper is kept per account. Removing the handler before adding it again keeps this
        // model subscribed once, even after repeated switches.
        if (Account != null)
        {
            if (Account.MelvimexEventHandlerHelper == null)
            {
                Account.MelvimexEventHandlerHelper = new MelvimexAdminPolicyRevokeHandlerHelper(this,
                    nameof(MelvimexMessageOutlookEmail));
                ((IMelvimexBase)Account.MelvimexEventHandlerHelper).PropertyChanged += Relay_PropertyChanged;
            }
            else
            {
                ((IMelvimexBase)Account.MelvimexEventHandlerHelper).PropertyChanged -= Relay_PropertyChanged;
                ((IMelvimexBase)Account.MelvimexEventHandlerHelper).PropertyChanged += Relay_PropertyChanged;

                Account.MelvimexEventHandlerHelper.UpdatePropertyChangedEvents();
            }
        }

        _melvimexLogReporter.LogMessage($"New account set: {email}");
        return true;
    }

    /// <summary>
    /// Both parameters default to false, so calling with no arguments switches monitoring off.
    /// Secure sending is requested only when both are true, which also arms the one-time monitoring
    /// switch-off.
    /// </summary>
    public void SetMonitoring(bool enableMonitoring = false, bool sendViaMelvimex = false)
    {
        MonitoringEnabled = enableMonitoring;
        if ((enableMonitoring) && (sendViaMelvimex))
        {
            _canDeactivateMonitoringWhenMelvimexIsOff = true;
            ToggleMelvimex(sendViaMelvimex);
        }
    }

    public bool SetQuoteOn(IMelvimexIncomingMessage incoming, bool isForwardAll, bool isForwardSingle,
        long? messageOverride = null)
    {
        MelvimexCore.Get<ILogger>().LogMessage("Setting quote on");

        // The account is switched first, because SetEmailAddress can clear OnServerID and remove
        // an existing quote; the conversation fields are set afterwards.
        SetEmailAddress(incoming.Account.EmailAddress, false);
        Conversation.IsQuote = true;
        
        Conversation.IsForwardAll = isForwardAll;
        Conversation.IsForwardSingle = isForwardSingle;
        Conversation.IncomingMessage = incoming;
        // A single forward quotes the override index, or else the incoming message's own index.
        // Forward-all uses an empty list.
        Conversation.QuotedMessageIds = !isForwardAll
            ? new List<long>
              {
                  messageOverride ?? Conversation.IncomingMessage.MessageIndex
              }
            : new List<long>();

        Conversation.OnServerID = incoming.Conversation.ConversationId;

        // Abort if the message that is being quoted or forwarded has been recalled. Would otherwise cause problems if the message isn't attached to the server.
        if (Conversation.IncomingMessage.Conversation.Messages.All(m => m.Revoked))
        {
            return false;
        }

        // Abort if forced full access and not given yet
        if (!ForceFullAccess())
        {
            return false;
        }

        // Both setters are skipped while locked.
        MonitoringEnabled = true;
        SendWithMelvimex = true;

        MelvimexCore.Get<ILogger>().LogMessage("Set SendWithMelvimex to true");

        // Polls on the calling thread, sleeping 500 ms until the data arrives or at least 2 s have
        // passed, which is about four sleeps. A timeout returns false, but secure sending stays
        // on.
        if (!incoming.Conversation.AllDataReceived)
        {
            Stopwatch fakeProgress = new Stopwatch();

            fakeProgress.Start();
            while (!incoming.Conversation.AllDataReceived && fakeProgress.ElapsedMilliseconds < 2000)
            {
                Thread.Sleep(500);
            }

            if (!incoming.Conversation.AllDataReceived)
            {
                return false;
            }
        }

        return true;
    }

    public bool SetReplyOn(IMelvimexIncomingMessage incoming, bool isOriginalSingle = false)
    {
        try
        {
            // Starts only when the incoming message has an account, belongs to a different
            // conversation than the current one, and no reply set-up is already running.
            if ((incoming?.Account != null) &&
                (Conversation.OnServerID != incoming.Conversation.ConversationId) &&
                !_nowSetReplyOn)
            {
                try
                {
                    _nowSetReplyOn = true;

                    SetEmailAddress(incoming.Account.EmailAddress, false);
                    Conversation.IncomingMessage = incoming;
                    Conversation.IsReply = true;
                    Conversation.ReplyId = incoming.Identifier;
                    Conversation.OnServerID = incoming.Conversation.ConversationId;
                    Conversation.QuotedMessageIds = new List<long>
                                                    {
                                                        incoming.MessageIndex
                                                    };
                    Conversation.IsForwardAll = false;
                    Conversation.IsForwardSingle = false;

                    // UpdateReply runs only when an account could be bound for the incoming
                    // address.
                    return Account != null && UpdateReply(isOriginalSingle);
                }
                finally
                {
                    // The guard is released only while the draft is still a reply. When
                    // RemoveReplyOrQuote ran during the set-up, it has already reset the guard
                    // itself.
                    if (IsReply)
                    {
                        _nowSetReplyOn = false;
                    }
                }
            }

            return false;
        }
        catch (Exception ex)
        {
            _melvimexLogReporter.LogException(ex, account: Account);
            return false;
        }
    }

    public async Task<bool> CheckIfAllowedToSendWithoutMelvimexAsync(ISender senderDialog)
    {
        try
        {
            // IsSending is reset and the dialog closed in finally, also on the early null-dialog
            // return and on exceptions.
            IsSending = true;

            Sender.ResetSendingWorkflowProperties();

            Validation.CancelValidation();

            if (senderDialog == null)
            {
                return false;
            }

            using (var sender = new MelvimexSender(this))
            {
                bool isAllowedSendWithoutMelvimex = await sender.CheckIfAllowedToSendWithoutMelvimexAsync(senderDialog);

                if (!isAllowedSendWithoutMelvimex)
                {
                    // A refusal revalidates the envelope that was cancelled above.
                    Validation.ValidateEnvelopeIfNotValidated();
                    return false;
                }

                // ChangedDuringSend stays true once set. MelvimexEnabledDuringSend records the
                // current secure state, so a following TrySendWithMelvimexAsync keeps the workflow
                // properties instead of resetting them.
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

    /// <summary>
    /// Returns true when not sending securely, since nothing needs checking.
    /// MelvimexEnabledDuringSend is consumed by one attempt.
    /// </summary>
    public async Task<bool> TrySendWithMelvimexAsync(ISender senderDialog, bool mailIsSentViaAms)
    {
        try
        {
            if (SendWithMelvimex)
            {
                if (Account == null)
                {
                    return false;
                }

                IsSending = true;

                // Workflow properties are reset unless the preceding check recorded secure
                // sending. The flag is then cleared, so it affects only this attempt.
                if (!MelvimexEnabledDuringSend)
                {
                    Sender.ResetSendingWorkflowProperties();
                    _melvimexLogReporter.LogMessage("Reseted Send workflow properties");
                }

                MelvimexEnabledDuringSend = false;

                Validation.CancelValidation();

                using (var sender = new MelvimexSender(this))
                {
                    // With mailIsSentViaAms the sender only validates for mail submission;
                    // otherwise it runs the full secure send.
                    bool validateForMailSubmission = mailIsSentViaAms
                        ? await sender.TryValidateForMailSubmission(senderDialog)
                        : await sender.TrySendWithMelvimexAsync(senderDialog);

                    if (!validateForMailSubmission)
                    {
                        Validation.ValidateEnvelopeIfNotValidated();
                    }

                    return validateForMailSubmission;
                }
            }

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
    /// With secure sending on, every recipient needs valid security, and an empty recipient list
    /// passes. With it off, the result is always true.
    /// </summary>
    public bool ValidSecuritySettings()
    {
        switch (SendWithMelvimex)
        {
            case true:
                return Recipients.Recipients.All(r => r.ValidSecurity);
        }

        return true;
    }

    /// <summary>
    /// The file is added as embedded with delayed addition. A null result is ignored; otherwise the
    /// file is marked saved, so RemoveUnsavedFiles keeps it.
    /// </summary>
    public void AddFile(IAttachment attachment)
    {
        var file = MessageFiles.AddFileByPath(attachment.Path, embedded: true, delayAddition: true, attachment.MimeType);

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

    /// <summary>
    /// Only an active draft forwards changes to the main component and runs tutorial checks.
    /// </summary>
    protected override void OnPropertyChangedHook(PropertyChangedEventArgs eventArgs)
    {
        if (IsActive)
        {
            _melvimexMain.RaiseMelvimexModelChanged(this, eventArgs);

            switch (eventArgs.ChangedProperty)
            {
                // The message tutorial needs an account, secure sending on and at least one
                // recipient, and applies to content-encryption and secure-sending changes.
                case EPropertyChanged.ContentEncryption when Account != null && SendWithMelvimex && Recipients.Recipients.Count > 0:
                case EPropertyChanged.SendWithMelvimex when Account != null && SendWithMelvimex && Recipients.Recipients.Count > 0:
                    Account.TutorialCheck(Tutorials.Message);
                    break;

                case EPropertyChanged.Validation when Account != null && Validations.Actions.Keys.Any(s => !_skipForTutorial.Contains(s)):
                    Account.TutorialCheck(Tutorials.BusinessRule);
                    break;
            }
        }
    }

    /// <summary>
    /// The account change is forwarded as an Account change wrapping the original event before the
    /// specific handling below.
    /// </summary>
    private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(EPropertyChanged.Account, sender, e);

        if (e.ChangedProperty == EPropertyChanged.AllowsMonitoring)
        {
            // A change in what the account allows makes the rules compute the monitoring default
            // again.
            SetMonitoringDefault();
        }
        else if (e.ChangedProperty == EPropertyChanged.EmailAddress)
        {
            // Reapplies the stored address. SetEmailAddress returns early when that address
            // already matches the account.
            SetEmailAddress(_emailAddress);
        }
    }

    /// <summary>
    /// The rules decide; ToggleMelvimex(true) still respects the lock and the toggle block.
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
        // Records the state just written by the SendWithMelvimex setter, with the current rule
        // actions, delegation, draft and instance context; isManualSend is always true here.
        // Nothing is logged when no analytics logger is available.
        var eventDto =
            EventCreator.CreateSecureSendChangedEvent(MelvimexMessage.SendWithMelvimex);

        var contextDto =
            new global::Melvimex.Analytics.Models.Com.Melvimex.Client.ContextSecureSendChanged
            {
                BusinessRuleViolationContextClient =
                    ContextCreator.CreateBusinessRuleViolationContextClient(Validations.ActionList),
                DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(Account),
                ZofpDraftContextClient = 
                    ContextCreator.CreateZofpDraftContext(this, isManualSend: true),
                ZofpInstanceContextClient =
                    Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(
                        SystemConfigurationFacade.CurrentValue.InstanceId)
            };

        MelvimexCore.Get<Extensions.Analytics.IAnalyticsLogger>()
            ?.LogAnalyticsEvent(eventDto, eventDto.GetSchema(), contextDto, Account?.AccountId);
    }

    /// <summary>
    /// Any Melvimex attachment forces secure sending on.
    /// </summary>
    private void Files_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        Relay_PropertyChanged(sender, e);

        switch (e.ChangedProperty)
        {
            // Only a Files change is examined; the other relayed changes end with the relay.
            case EPropertyChanged.Files:
                if (MessageFiles.Files.Any(f => f.IsAttachedViaMelvimex))
                {
                    ToggleMelvimex(true);
                }

                break;
        }
    }

    /// <summary>
    /// The quote is removed first, so the plain forward no longer counts as a Melvimex quote.
    /// </summary>
    private void ForwardMessageWithoutMelvimex(
        IMelvimexIncomingMessage incoming, IEnumerable<IMelvimexIncomingFile> files)
    {
        MelvimexCore.Get<ILogger>().LogMessage("Forwarding message without Melvimex");

        RemoveReplyOrQuote();

        var incomingMessageWithFiles =
            new Tuple<IMelvimexIncomingMessage, IEnumerable<IMelvimexIncomingFile>>(incoming, files);
        _melvimexLogReporter.LogMessage(
            $"Triggering {MelvimexEvents.ForwardAsPlain} event for message with id {incoming.MelvimexMessageId.MessageId} with {files.Count()} files. ");
        _melvimexLogReporter.LogMessage(
            $"Triggering {MelvimexEvents.ForwardAsPlain} event for message with id {incoming.MelvimexMessageId.MessageId} with {files.Count()} files. ");

        // Waits, with the retry count and delay taken from the retry manager's policy, until an
        // event handler is attached to this model, so the ForwardAsPlain event has a listener.
        _retryManager
            .GetPolicyForResultHandling<bool>()
            .Execute(() =>
            {
                _melvimexLogReporter.LogMessage(
                    $"Waiting for the event handler for message with id {MelvimexMessageId.MessageId} to be attached, before proceeding with firing the event.");

                return MelvimexCore.Get<ICurrentMessageOperationsFacade>().IsEventAttached(this);
            });
    
        // The event carries the incoming message and the chosen files as one tuple; secure sending
        // is switched off afterwards.
        OnPropertyChanged(EPropertyChanged.ForwardAsPlain, incomingMessageWithFiles);
        ToggleMelvimex(false);
    }

    /// <summary>
    /// The rules decide the value; it has no effect while locked.
    /// </summary>
    private void SetMonitoringDefault()
    {
        MonitoringEnabled = MelvimexCore.Get<IHighlyConfidentialDomainsRules>()
            .ShouldEnableMonitoring(this);
    }

    private void SwitchReplyAccount()
    {
        if (IsReply || Conversation.IsQuote)
        {
            // Removes the reply or quote when the bound account's address differs from the
            // incoming message's account address, checked through either a reply id or an incoming
            // account. && binds tighter than || here.
            if (!Conversation.ReplyId.IsNull() && Account?.EmailAddress != Conversation.IncomingMessage.Account?.EmailAddress ||
                !Conversation.IncomingMessage?.Account.IsNull() == true && Account?.EmailAddress != Conversation.IncomingMessage.Account?.EmailAddress)
            {
                RemoveReplyOrQuote();
            }
        }
    }

    private bool UpdateReply(bool isOriginalSingle)
    {
        // Works only for a reply with a known server conversation; otherwise it returns false.
        if (!string.IsNullOrWhiteSpace(Conversation.OnServerID) && IsReply)
        {
            // Required recipients are rebuilt from the conversation's participants, excluding the
            // user's own addresses. Unless isOriginalSingle is set, only participants with a
            // non-null Active are kept.
            Recipients.Clear();

            var currentOriginalParticipants =
                Conversation.IncomingMessage.Conversation.Participants
                    .Where(p => !Account.ForEmailAddress(p.Email)).ToList();
            var recipients = Conversation.IncomingMessage.Conversation.Messages
                .FirstOrDefault(m => m.Id == Conversation.IncomingMessage.MessageIndex)?.Recipients
                ?? new List<Participant>();

            if (!isOriginalSingle)
            {
                currentOriginalParticipants = currentOriginalParticipants.Where(r => r.Active != null).ToList();
            }

            Recipients.SetParticipants(currentOriginalParticipants);

            // Each required recipient takes its type from the original message's recipients and
            // defaults to To. For example, B as Cc in the original stays Cc, and C missing there
            // becomes To.
            Recipients.RequiredRecipients.AddRange(
                currentOriginalParticipants
                    .Select(participant => new RequiredRecipient(participant.Email,
                        recipients.FirstOrDefault(r => r.Email == participant.Email)?.RecipientType ?? RecipientType.To)));

            // With no other participant, the user's own canonical address becomes the only
            // required recipient.
            if (Recipients.RequiredRecipients.Count == 0)
            {
                Recipients.RequiredRecipients.Add(new RequiredRecipient(Account.EmailAddress.Canonical));
            }

            Recipients.OnlyRequired = true;

            // Secure sending is set before locking, because the setter ignores changes once
            // IsLocked is true. Monitoring is written through its field without raising a
            // notification.
            SendWithMelvimex = true;
            _monitoringEnabled = true;
            IsLocked = true;
            return ForceFullAccess();
        }

        return false;
    }

    public async Task Logout()
    {
        // Records the logout as explicit before the session is signed out.
        MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Account, status: true);
        await MelvimexCore.Get<ISessionManager>().SignOut(Account);
    }

    /// <summary>
    /// Writes the draft message and backing fields directly, so no lock check, notification, file
    /// removal or analytics runs.
    /// </summary>
    [Obsolete("DO NOT USE! Only here for legacy reasons.", false)]
    public void SetPreferences(bool sendWithMelvimex, bool isLocked, bool monitoringEnabled, string parentMailEntryId,
        MelvimexMessageExpirationPreferences expiration)
    {
        MelvimexMessage.SendWithMelvimex = sendWithMelvimex;
        _isLocked = isLocked;
        _monitoringEnabled = monitoringEnabled;
        ParentMailEntryId = parentMailEntryId;

        Expiration.FillPreferences(expiration);
    }

    /// <summary>
    /// Goes through ToggleMelvimex, so the consent, sign-session and block rules still apply.
    /// </summary>
    public void ToggleSendWithMelvimex()
    {
        ToggleMelvimex(!SendWithMelvimex);
    }

    public IMelvimexRecipients GetRecipients() => Recipients;
    public global::Melvimex.Conversations.IMelvimexMessageConversation GetConversation() => Conversation;

    /// <summary>
    /// Stored on the draft message, like IsSavedAsDraft below.
    /// </summary>
    public bool IsInlineResponse
    {
        get => MelvimexMessage.IsInlineResponse;
        set => MelvimexMessage.IsInlineResponse = value;
    }

    public bool IsSavedAsDraft
    {
        get => MelvimexMessage.IsSavedAsDraft;
        set => MelvimexMessage.IsSavedAsDraft = value;
    }

    public bool IsBodyFinalized { get; set; }

    /// <summary>
    /// Validation of the bodies is delegated to the bodies component.
    /// </summary>
    public void Validate() => Bodies.Validate();

    public string GetCanonicalEmailAddress() => Account?.EmailAddress?.Canonical;

    public IMelvimexBusinessRulesValidations GetValidations() => Validations;

    /// <summary>
    /// Casts to the files interface from another namespace and throws InvalidCastException if the
    /// component does not implement it.
    /// </summary>
    public global::Melvimex.Files.IMelvimexMessageFiles GetMessageFiles() => (global::Melvimex.Files.IMelvimexMessageFiles)MessageFiles;

    public global::Melvimex.Validation.IMelvimexMessageValidation GetValidation() => Validation;

    public IMelvimexMessageExpiration GetMessageExpiration() => Expiration;
}
