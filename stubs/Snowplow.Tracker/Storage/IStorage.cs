// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System.Collections.Generic;

namespace Snowplow.Tracker.Storage
{
    /// <summary>One stored event payload and its id in the store.</summary>
    public class StorageRecord
    {
        public string Id { get; set; }

        public string Item { get; set; }
    }

    /// <summary>Durable store of event payloads waiting to be sent.</summary>
    public interface IStorage
    {
        int TotalItems { get; }

        void Put(string item);

        /// <summary>The count oldest items, oldest first.</summary>
        List<StorageRecord> TakeFirst(int count);

        /// <summary>The count newest items, oldest first.</summary>
        List<StorageRecord> TakeLast(int count);

        bool Delete(List<string> ids);
    }
}
