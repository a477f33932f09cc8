// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System.Collections.Generic;
using Snowplow.Tracker.Models.Contexts;

namespace Snowplow.Tracker.Models.Events
{
    /// <summary>An event the tracker can send: its own payload fields and its custom contexts.</summary>
    public interface IEvent
    {
        /// <summary>Event-specific fields of the payload (with the JSON blocks not yet encoded).</summary>
        Dictionary<string, object> GetPayloadFields();

        List<IContext> GetContexts();
    }
}
