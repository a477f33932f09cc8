/*
 * Immutable progress log entry holding a timestamp, message, event id and an order id that
 * defaults to 0; its properties can be set only through the constructor.
 */
using System;

namespace Melvimex.Synctool.Worker.Common
{
    public class ProgressLogData
    {
        public DateTimeOffset Date { get; private set; }

        public EEventId EventId { get; private set; }

        public string Message { get; private set; }

        public int OrderId { get; private set; }

        public ProgressLogData(DateTimeOffset date, string message, EEventId eventId, int orderId = 0)
        {
            Date = date;
            Message = message;
            EventId = eventId;
            OrderId = orderId;
        }
    }
}
