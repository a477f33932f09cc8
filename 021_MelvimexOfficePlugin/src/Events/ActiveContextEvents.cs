/*
 * Turns an arbitrary Outlook context object into the current message. It asks the mail item
 * resolver for a MailItem, sends a SetCurrentMessageCommand through MediatR and blocks until the
 * result arrives. A lock lets only one caller run at a time, and any failure is logged and gives
 * null.
 */
using MediatR;

using Microsoft.Extensions.Logging;


using Melvimex.Messages;
using Melvimex.Office.Interop;
using Melvimex.OfficePlugin.CurrentMessage;
using Melvimex.OfficePlugin.Mail;

namespace Melvimex.OfficePlugin.Events;

internal class ActiveContextEvents : IActiveContextEvents
{
    private readonly IMailItemResolver _mailItemResolver;
    private readonly IComObjectReleaser _releaser;
    private readonly IMediator _mediator;
    private readonly ILogger<ActiveContextEvents> _logger;
    private readonly object _getMessageFromContextLock = new ();

    public ActiveContextEvents(IMailItemResolver mailItemResolver,
                               IComObjectReleaser releaser,
                               IMediator mediator,
                               ILogger<ActiveContextEvents> logger)
    {
        _mailItemResolver = mailItemResolver;
        _releaser = releaser;
        _mediator = mediator;
        _logger = logger;
    }

    public IMelvimexMessageBase GetMessageFromContext(object context)
    {
        // The instance is registered as a singleton, so this lock serializes all concurrent
        // callers across the plugin, each resolve-and-send finishing before the next starts.
        lock (_getMessageFromContextLock)
        {
            Microsoft.Office.Interop.Outlook.MailItem mailItem = null;

            try
            {
                mailItem = _mailItemResolver.GetMailItemFromContext(context);

                // A context that resolves to no mail item returns null without sending a command,
                // and the async send is waited on synchronously while the lock is held.
                return mailItem is not null
                    ? _mediator.Send(new SetCurrentMessageCommand(mailItem)).GetAwaiter().GetResult()
                    : null;
            }
            catch (Exception e)
            {
                _logger.LogError(e);
            }

            return null;
        }
    }
}
