// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Snowplow.Tracker.Models.Adapters
{
    /// <summary>Turns an event payload (field name to value) into the string kept in storage, and back.</summary>
    public interface IPayloadToString
    {
        string ToString(Dictionary<string, string> payload);

        Dictionary<string, string> FromString(string payload);
    }

    /// <summary>Stores a payload as a JSON object.</summary>
    public class PayloadToJsonString : IPayloadToString
    {
        public string ToString(Dictionary<string, string> payload)
        {
            return JsonConvert.SerializeObject(payload);
        }

        public Dictionary<string, string> FromString(string payload)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(payload);
        }
    }
}
