// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;
using System.Collections.Generic;
using Snowplow.Tracker.Models.Contexts;

namespace Snowplow.Tracker.Models.Events
{
    /// <summary>A self-describing ("unstructured") event: its data is a schema URI with a JSON object.</summary>
    public class SelfDescribing : IEvent
    {
        private SelfDescribingJson _eventData;
        private List<IContext> _contexts = new List<IContext>();

        public SelfDescribing SetEventData(SelfDescribingJson eventData)
        {
            _eventData = eventData;
            return this;
        }

        public SelfDescribing SetCustomContext(List<IContext> contexts)
        {
            _contexts = contexts ?? new List<IContext>();
            return this;
        }

        public SelfDescribing Build()
        {
            if (_eventData == null)
                throw new ArgumentException("Event data of a self-describing event cannot be null");
            return this;
        }

        public Dictionary<string, object> GetPayloadFields()
        {
            return new Dictionary<string, object>
            {
                ["e"] = "ue",
                ["ue"] = new SelfDescribingJson(Constants.SCHEMA_UNSTRUCT_EVENT, _eventData.ToJObject())
            };
        }

        public List<IContext> GetContexts()
        {
            return _contexts;
        }
    }
}
