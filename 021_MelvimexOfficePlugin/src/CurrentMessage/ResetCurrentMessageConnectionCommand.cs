/*
 * Re-attaches item events to a given Outlook MailItem after the selected folder changes. The
 * command carries the MailItem. The handler acts only when the shared application state reports a
 * folder change and the live configuration enables ReconnectEventsOnFolderChanges; otherwise it
 * does nothing.
 */
using Melvimex.OfficePlugin.Events;
using Melvimex.OfficePlugin.Legacy;

using MediatR;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Extensions.Options;
using Melvimex.Configuration;

namespace Melvimex.OfficePlugin.CurrentMessage
{
    public class ResetCurrentMessageConnectionCommand : IRequest
    {
        public MailItem MailItem { get; }

        public ResetCurrentMessageConnectionCommand(MailItem mailItem)
        {
            MailItem = mailItem;
        }

        public class Handler: RequestHandler<ResetCurrentMessageConnectionCommand>
        {
            private readonly IApplicationState _applicationState;
            private readonly IOutlookItemEventsConnections _outlookItemEventsConnections;
            private readonly IOptionsMonitor<SystemConfiguration> _config;

            public Handler(IApplicationState applicationState, IOutlookItemEventsConnections outlookItemEventsConnections, IOptionsMonitor<SystemConfiguration> config)
            {
                _applicationState = applicationState;
                _outlookItemEventsConnections = outlookItemEventsConnections;
                _config = config;
            }

            protected override void Handle(ResetCurrentMessageConnectionCommand request)
            {
                // CurrentValue is read on every call, so a configuration change applies to the
                // next command. The handler does not reset IsSelectedFolderChanged, so later
                // commands keep reconnecting while the flag stays set.
                if (_applicationState.Value.IsSelectedFolderChanged && _config.CurrentValue.ReconnectEventsOnFolderChanges)
                {
                    // In OutlookItemEvents this clears _isConnected, so the following ConnectTo
                    // goes straight to the base connect.
                    _outlookItemEventsConnections.RemoveConnection();
                    _outlookItemEventsConnections.ConnectTo(request.MailItem, true);
                }
            }
        }
    }
}
