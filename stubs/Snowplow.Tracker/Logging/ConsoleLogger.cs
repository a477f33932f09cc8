// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;

namespace Snowplow.Tracker.Logging
{
    /// <summary>Writes the tracker's log lines to the console.</summary>
    public class ConsoleLogger : ILogger
    {
        public void Info(string message)
        {
            Console.WriteLine("[Snowplow] INFO " + message);
        }

        public void Warn(string message, Exception e = null)
        {
            Console.WriteLine("[Snowplow] WARN " + message + (e == null ? "" : ": " + e.Message));
        }

        public void Error(string message, Exception e)
        {
            Console.WriteLine("[Snowplow] ERROR " + message + (e == null ? "" : ": " + e));
        }
    }
}
