/*
 * Extends a progress log entry with error details and a fatal flag, both set once in the
 * constructor.
 */
using System;

namespace Melvimex.Synctool.Worker.Common
{
    public class ProgressErrorLogData : ProgressLogData
    {
        public string Details { get; private set; }

        public bool Fatal { get; private set; }

        public ProgressErrorLogData(DateTimeOffset date, string message, string details, bool fatal, EEventId eventId, int orderId = 0) : base(date, message, eventId, orderId)
        {
            Details = details;
            Fatal = fatal;
        }
    }
}
