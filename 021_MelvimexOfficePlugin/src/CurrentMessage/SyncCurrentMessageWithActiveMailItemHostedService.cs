/*
 * Polls Outlook in the background to keep the current draft message in step with the mail item in
 * the active context. After a five-second start delay, it runs one sync attempt every 1.5 seconds
 * until cancelled, logging errors so the loop keeps going. Each attempt uses application state to
 * decide whether to look at all. On the first item found after account setup it marks first
 * rendering done and refreshes the panes. It then sends a SyncCurrentMessageWithMailItemCommand
 * and releases the COM item.
 */
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Office.Interop;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Mail;

namespace Melvimex.OfficePlugin.CurrentMessage
{
    internal class SyncCurrentMessageWithActiveMailItemHostedService : BackgroundService
    {
        /// <summary>
        /// Pause in milliseconds between the end of one sync attempt and the start of the next.
        /// </summary>
        private const int TIMER_INTERVAL = 1500;
        private readonly IMediator _mediator;
        private readonly IMailItemResolver _mailItemResolver;
        private readonly IComObjectReleaser _releaser;
        private readonly ILogger<SyncCurrentMessageWithActiveMailItemHostedService> _logger;
        private readonly IExplorerOperationsFacade _explorerOperationsFacade;
        private readonly IApplicationState _applicationState;

        public SyncCurrentMessageWithActiveMailItemHostedService(
            IMediator mediator,
            IMailItemResolver mailItemResolver,
            IComObjectReleaser releaser,
            ILogger<SyncCurrentMessageWithActiveMailItemHostedService> logger,
            IExplorerOperationsFacade explorerOperationsFacade,
            IApplicationState applicationState)
        {
            _mediator = mediator;
            _mailItemResolver = mailItemResolver;
            _releaser = releaser;
            _logger = logger;
            _explorerOperationsFacade = explorerOperationsFacade;
            _applicationState = applicationState;
        }

        protected override async Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // Neither this delay nor the one in the loop is given the token, so cancellation is
            // seen only at the loop condition after the current delay ends.
            await Task.Delay(TimeSpan.FromSeconds(5));

            _logger.LogInformation($"{nameof(SyncCurrentMessageWithActiveMailItemHostedService)} started.");
            while (cancellationToken.IsCancellationRequested == false)
            {
                try
                {
                    try
                    {
                        await SyncCurrentMessageWithActiveMailItem();
                    }
                    catch (System.Exception ex)
                    {
                        _logger.LogError(ex);
                    }
                }
                finally
                {
                    // In finally so the pause also follows failed attempts, keeping the loop from
                    // spinning.
                    await Task.Delay(TIMER_INTERVAL);
                }
            }
        }

        private async Task SyncCurrentMessageWithActiveMailItem()
        {
            // Before the first message has rendered, every attempt goes on to resolve an item.
            // Afterwards an attempt proceeds only while nothing is being sent, the current message
            // is a draft and the mail view is enabled. Only the busy-sending case is logged.
            if (_applicationState.Value.IsFirstMessageRenderingCompleted)
            {
                if (_applicationState.Value.IsBusySending ||
                    _applicationState.Value.CurrentMessage?.IsDraft != true ||
                    _applicationState.Value.IsMailViewEnabled == false)
                {
                    if (_applicationState.Value.IsBusySending)
                    {
                        _logger.LogTrace("Application is busy sending. Synchronization mail item with message won't be performed.");
                    }

                    return;
                }
            }

            MailItem mailItem = null;
            try
            {
                // For performance reasons, we first check whether the MailItem is null, to prevent
                // an unnecessary Accounts check to be done. Because once the user opens another folder,
                // and thereby the message list becomes empty (= null MailItem), it's no use to apply
                // the change to the accounts.
                mailItem = _mailItemResolver.GetMailItemFromActiveContext(_applicationState.Value.IsFirstMessageRenderingCompleted);
                if (mailItem != null && _applicationState.Value.IsAccountsSetupComplete && !_applicationState.Value.IsFirstMessageRenderingCompleted)
                {
                    // First MailItem ever. Currently, we have the same situation when we open another Inbox (and close the last one)
                    // so we will perform this step then too, once in a while (every 1.5 second), which is fine.
                    _logger.LogDebug("Refresh panes for first message after startup.");
                    // Set before RefreshPanes, so from the next attempt on, the gate above applies
                    // and the item is resolved with the rendering flag true.
                    _applicationState.Value.IsFirstMessageRenderingCompleted = true;
                    _explorerOperationsFacade.RefreshPanes();
                }
                if (mailItem != null)
                {
                    // Uses the single-argument constructor, so ForceUpdate is false and the
                    // command's busy-sending, being-sent and inspector checks all apply.
                    await _mediator.Send(new SyncCurrentMessageWithMailItemCommand(mailItem));
                }
                else
                {
                    _logger.LogDebug($"No active mail item found in the current context to sychronize: Skipping synchronization.");
                }
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex);
            }
            finally
            {
                // Runs on every outcome, including a null item and a failed send, so the reference
                // obtained above is handed to the releaser on each attempt.
                _releaser.TryRelease(mailItem);
            }
        }
    }
}
