// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Snowplow.Tracker.Models.Adapters;
using Snowplow.Tracker.Storage;

namespace Snowplow.Tracker.Queues
{
    /// <summary>An event payload taken from the queue, with the storage id that removes it once sent.</summary>
    public class QueueItem
    {
        public string Id { get; set; }

        public Dictionary<string, string> Payload { get; set; }
    }

    /// <summary>
    /// Queue of event payloads over a durable store: items stay stored until Remove is called,
    /// so events not yet sent survive a restart. Peek waits until an item is there or time runs out.
    /// </summary>
    public class PersistentBlockingQueue
    {
        private readonly IStorage _storage;
        private readonly IPayloadToString _payloadToString;
        private readonly object _signal = new object();

        public PersistentBlockingQueue(IStorage storage, IPayloadToString payloadToString)
        {
            _storage = storage;
            _payloadToString = payloadToString;
        }

        public int Count => _storage.TotalItems;

        public void Enqueue(Dictionary<string, string> payload)
        {
            _storage.Put(_payloadToString.ToString(payload));
            lock (_signal)
                Monitor.PulseAll(_signal);
        }

        /// <summary>Up to count oldest items, waiting at most timeoutMs for the first one.</summary>
        public List<QueueItem> Peek(int count, int timeoutMs)
        {
            lock (_signal)
            {
                if (_storage.TotalItems == 0)
                    Monitor.Wait(_signal, timeoutMs);
            }
            return _storage.TakeFirst(count)
                .Select(r => new QueueItem { Id = r.Id, Payload = _payloadToString.FromString(r.Item) })
                .ToList();
        }

        public bool Remove(List<string> ids)
        {
            return _storage.Delete(ids);
        }
    }
}
