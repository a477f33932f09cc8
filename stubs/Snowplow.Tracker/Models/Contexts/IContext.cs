// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
namespace Snowplow.Tracker.Models.Contexts
{
    /// <summary>A context attached to an event; the tracker sends its self-describing JSON.</summary>
    public interface IContext
    {
        SelfDescribingJson GetJson();
    }
}
