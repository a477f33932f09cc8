/*
 * Drops the current message. The MediatR handler first detaches the item-event connection by
 * connecting it to null, so no Outlook item stays hooked to item events, and then stores a null
 * message in the current-message manager.
 */
using MediatR;
using Melvimex.Messages;
using Melvimex.Office.Interop.Messages;
using Melvimex.OfficePlugin.Events;

namespace Melvimex.OfficePlugin.CurrentMessage
{
    public class ClearCurrentMessageCommand : IRequest
    {
        public class Handler : RequestHandler<ClearCurrentMessageCommand>
        {
            private readonly ICurrentMessageManager _currentMessageManager;
            private readonly IOutlookItemEventsConnections _outlookItemEventsConnections;

            public Handler(
                ICurrentMessageManager currentMessageManager,
                IOutlookItemEventsConnections outlookItemEventsConnections
            )
            {
                _currentMessageManager = currentMessageManager;
                _outlookItemEventsConnections = outlookItemEventsConnections;
            }

            protected override void Handle(ClearCurrentMessageCommand request)
            {
                // Where the implementation is OutlookItemEvents, ConnectTo removes any live
                // connection before connecting, so passing null leaves item events detached.
                _outlookItemEventsConnections.ConnectTo(null, true);
                // The cast picks the IMelvimexMessageBase overload of Set, because a bare null
                // would not say which overload is meant.
                _currentMessageManager.Set((IMelvimexMessageBase)null);
            }
        }
    }
}
