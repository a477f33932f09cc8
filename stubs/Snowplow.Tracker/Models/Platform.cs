// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
namespace Snowplow.Tracker.Models
{
    /// <summary>The platform an event comes from; sent as the "p" field.</summary>
    public enum Platform
    {
        Pc
    }
}
