/*
 * Deletes the current message. The MediatR handler detaches the item-event connection by
 * connecting it to null, then asks the current-message manager to delete its message. The detach
 * step matches ClearCurrentMessageCommand; only the final manager call differs.
 */
using MediatR;
using Melvimex.Office.Interop.Messages;
using Melvimex.OfficePlugin.Events;

namespace Melvimex.OfficePlugin.CurrentMessage
{
    public class DeleteCurrentMessageCommand : IRequest
    {
        public class Handler : RequestHandler<DeleteCurrentMessageCommand>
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

            protected override void Handle(DeleteCurrentMessageCommand request)
            {
                _outlookItemEventsConnections.ConnectTo(null, true);
                _currentMessageManager.DeleteCurrentMessage();
            }
        }
    }
}
