// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Snowplow.Tracker.Models
{
    /// <summary>A schema URI with its data: {"schema": ..., "data": ...}. The data is serialized with Newtonsoft.Json, so JsonProperty names apply.</summary>
    public class SelfDescribingJson
    {
        private readonly string _schema;
        private readonly object _data;

        public SelfDescribingJson(string schema, object data)
        {
            _schema = schema;
            _data = data;
        }

        internal JObject ToJObject()
        {
            return new JObject
            {
                ["schema"] = _schema,
                ["data"] = _data == null ? JValue.CreateNull() : JToken.FromObject(_data, JsonSerializer.CreateDefault())
            };
        }

        public override string ToString()
        {
            return ToJObject().ToString(Formatting.None);
        }
    }
}
