/*
 * Copies the state of an Outlook mail item into the current draft message. ShouldHandle first
 * decides whether the item belongs to the current draft and may be synced now. The message ID is
 * then marked as syncing in application state for the duration of SyncMessage, so an overlapping
 * request for the same message is refused. SyncMessage updates labels, starts a recipient check,
 * re-evaluates the sending rules and, with monitoring enabled, brings attachments, subject, body
 * and deferred delivery into the message. With monitoring off it may trigger auto sign-in.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;
using Melvimex.Office.Interop.Messages;
using Melvimex.OfficePlugin.Events;
using Melvimex.OfficePlugin.Labels;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.Rules;
using Melvimex.Legacy;

namespace Melvimex.OfficePlugin.CurrentMessage
{
    public class SyncCurrentMessageWithMailItemCommand : IRequest
    {
        public MailItem MailItem { get; }
        /// <summary>
        /// When true, the sync runs even while the application or the draft is being sent, and
        /// without needing an inspector or inline response.
        /// </summary>
        public bool ForceUpdate { get; }

        public SyncCurrentMessageWithMailItemCommand(MailItem mailItem, bool forceUpdate)
        {
            MailItem = mailItem;
            ForceUpdate = forceUpdate;
        }

        public SyncCurrentMessageWithMailItemCommand(MailItem mailItem) : this(mailItem, false)
        { }

        public class Handler : RequestHandler<SyncCurrentMessageWithMailItemCommand>
        {
            private readonly ICurrentMessageManager _currentMessageManager;
            private readonly IMelvimexMessageIdResolver _melvimexMessageIdResolver;
            private readonly IMailUtilities _mailUtilities;
            private readonly IMelvimexDraftMessageUpdater _melvimexDraftMessageUpdater;
            private readonly IMelvimexDraftMessageValidator _melvimexDraftMessageValidator;
            private readonly IApplicationState _applicationState;
            private readonly IHighlyConfidentialDomainsRules _highlyConfidentialDomainsRules;
            private readonly IRecipientOperationsFacade _recipientOperationsFacade;
            private readonly IAttachmentOperationsFacade _attachmentOperationsFacade;
            private readonly ILogger<SyncCurrentMessageWithMailItemCommand> _logger;
            private readonly IMailLabelManager _mailLabelManager;
            private readonly IAutoSignInManagerFacade _autoSignInManagerFacade;
            private readonly IOutlookControllerFacade _outlookControllerFacade;

            public Handler(
                ICurrentMessageManager currentMessageManager,
                IMelvimexMessageIdResolver melvimexMessageIdResolver,
                IMailUtilities mailUtilities,
                IMelvimexDraftMessageUpdater melvimexDraftMessageUpdater,
                IMelvimexDraftMessageValidator melvimexDraftMessageValidator,
                IApplicationState applicationState,
                IHighlyConfidentialDomainsRules highlyConfidentialDomainsRules,
                IRecipientOperationsFacade recipientOperationsFacade,
                IOutlookControllerFacade outlookControllerFacade,
                IAttachmentOperationsFacade attachmentOperationsFacade,
                ILogger<SyncCurrentMessageWithMailItemCommand> logger,
                IMailLabelManager mailLabelManager,
                IAutoSignInManagerFacade autoSignInManagerFacede)
            {
                _currentMessageManager = currentMessageManager;
                _melvimexMessageIdResolver = melvimexMessageIdResolver;
                _mailUtilities = mailUtilities;
                _melvimexDraftMessageUpdater = melvimexDraftMessageUpdater;
                _melvimexDraftMessageValidator = melvimexDraftMessageValidator;
                _applicationState = applicationState;
                _highlyConfidentialDomainsRules = highlyConfidentialDomainsRules;
                _recipientOperationsFacade = recipientOperationsFacade;
                _attachmentOperationsFacade = attachmentOperationsFacade;
                _logger = logger;
                _mailLabelManager = mailLabelManager;
                _autoSignInManagerFacade = autoSignInManagerFacede;
                _outlookControllerFacade = outlookControllerFacade;
            }

            protected override void Handle(SyncCurrentMessageWithMailItemCommand request)
            {
                MailItem mailItem = request.MailItem;
                if (ShouldHandle(mailItem, request.ForceUpdate, out IMelvimexDraftMessage message))
                {
                    try
                    {
                        // Added before syncing and removed in finally, so an exception during the
                        // sync does not leave the message marked as syncing and blocked from later
                        // syncs.
                        _applicationState.Value.SyncingMessages.Add(message.MelvimexMessageId.MessageId);
                        _logger.LogTrace($"Syncing message with id {message.MelvimexMessageId.MessageId}");
                        SyncMessage(message, mailItem, request.ForceUpdate);
                    }
                    finally
                    {
                        _applicationState.Value.SyncingMessages.Remove(message.MelvimexMessageId.MessageId);
                        _logger.LogTrace($"Finished syncing message with id {message.MelvimexMessageId.MessageId}");
                    }
                }
            }

            /// <summary>
            /// Accepts only when every check passes, in this order. Unless forced, nothing is being
            /// sent and an item is given. The current message is a draft implementing
            /// IMelvimexDraftMessage with an account. Unless forced, the draft is not being sent.
            /// The item resolves to the current message's ID, and that ID is not already syncing.
            /// Example: a draft selected in the reading pane, not inline and without an inspector,
            /// is refused on the last line unless forced.
            /// </summary>
            private bool ShouldHandle(
                MailItem mailItem,
                bool forceUpdate,
                [NotNullWhen(true)] out IMelvimexDraftMessage message)
            {
                message = null;

                if (!forceUpdate)
                {
                    if (_applicationState.Value.IsBusySending || mailItem == null)
                    {
                        return false;
                    }
                }

                IMelvimexMessageBase currentMessage = _currentMessageManager.Get();
                if (currentMessage == null || !currentMessage.IsDraft)
                {
                    return false;
                }

                message = currentMessage as IMelvimexDraftMessage;
                if (message == null)
                {
                    return false;
                }

                if (message?.GetAccount() == null)
                {
                    return false;
                }

                if (!forceUpdate && message.IsBeeingSent)
                {
                    return false;
                }

                MelvimexMessageId messageId = _melvimexMessageIdResolver.GetOrCreate(mailItem);
                // A null ID, or one that is not the current message's, means the item is not the
                // current draft.
                if (messageId == null || !_currentMessageManager.IsCurrentMessage(messageId))
                {
                    return false;
                }

                // Refuses a request while another sync of the same message is between the Add and
                // Remove in Handle.
                if (_applicationState.Value.SyncingMessages.Contains(messageId.MessageId))
                {
                    return false;
                }

                return mailItem == null || 
                    forceUpdate || 
                    message.IsInlineResponse || 
                    _mailUtilities.HasInspector(mailItem);
            }

            private void SyncMessage(IMelvimexDraftMessage message, MailItem mailItem, bool forceUpdate)
            {
                if (message == null ||
                   (message.IsBeeingSent && !forceUpdate))
                {
                    return;
                }

                _mailLabelManager.UpdateLabels(mailItem, message);

                // Runs on the thread pool without being awaited, so it can still be running after
                // Handle has removed the message from SyncingMessages.
                _ = Task.Run(() => _recipientOperationsFacade.CheckRecipients(mailItem, message));
                ValidateSendingViaMelvimex(message);

                if (message.MonitoringEnabled)
                {
                    _attachmentOperationsFacade.ProcessAttachments(mailItem, message, forceUpdate);

                    // Copied only when it differs, and only from the mail item to the
                    // conversation.
                    if (message.GetConversation().Subject != mailItem.Subject)
                    {
                        message.GetConversation().Subject = mailItem.Subject;
                    }

                    // Validation runs only when UpdateBody reports a change.
                    if (_melvimexDraftMessageUpdater.UpdateBody(message, mailItem) == true)
                    {
                        _melvimexDraftMessageValidator.Validate(message);
                    }

                    // Only when the app is enabled we mark the draft to be delayed
                    CheckDeferredDeliveryTime(mailItem, message);
                }

                // If Melvimex is not enabled, then we need to trigger the auto-sign-in because for e-mails in 'Drafts' folder we don't have this trigger
                // This will make sure the account of the message is logged in independently of the app being enabled or not.
                IAccount account = message.GetAccount();
                if (message.MonitoringEnabled == false && account != null && account.IsLoggedIn == false)
                {
                    _autoSignInManagerFacade.TryAutoSignIn(account, false);
                }
            }

            /// <summary>
            /// Re-evaluates the highly confidential domain rules on every sync. The block flag is
            /// written only when it changes, so the debug log records transitions only. While
            /// blocked, auto-enable is not consulted. Otherwise the toggle is switched on when the
            /// rules ask for it; this method never switches it off.
            /// </summary>
            private void ValidateSendingViaMelvimex(IMelvimexDraftMessage message)
            {
                bool shouldToggleBeDisabled = _highlyConfidentialDomainsRules.ShouldBlockMelvimexSending(message);

                if (shouldToggleBeDisabled != message.BlockTurnMelvimexToggleOn)
                {
                    message.BlockTurnMelvimexToggleOn = shouldToggleBeDisabled;
                    _logger.LogDebug($"Setting {nameof(message.BlockTurnMelvimexToggleOn)} to {message.BlockTurnMelvimexToggleOn}");
                }

                if (message.BlockTurnMelvimexToggleOn)
                {
                    return;
                }

                if (_highlyConfidentialDomainsRules.ShouldAutoEnableSendingViaMelvimex(message))
                {
                    message.ToggleMelvimex(true);
                }
            }

            private void CheckDeferredDeliveryTime(MailItem mailItem, IMelvimexDraftMessage message)
            {
                // True when the item's deferred delivery time differs from the constant the code
                // treats as Outlook's empty date, meaning a delayed send has been set.
                message.DeferredDeliveryTimeSet = mailItem.DeferredDeliveryTime != ApplicationConstants.OutlookEmailDateTimeEmpty;
            }
        }
    }
}
