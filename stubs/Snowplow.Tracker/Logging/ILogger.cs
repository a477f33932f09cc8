// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;

namespace Snowplow.Tracker.Logging
{
    /// <summary>Log sink handed to the tracker, its endpoint and its emitter.</summary>
    public interface ILogger
    {
        void Info(string message);

        void Warn(string message, Exception e = null);

        void Error(string message, Exception e);
    }
}
