// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;

namespace Snowplow.Tracker.Storage
{
    /// <summary>Keeps event payloads in a LiteDB file, one document per event with an increasing id.</summary>
    public class LiteDBStorage : IStorage, IDisposable
    {
        private const string COLLECTION = "events";

        private readonly LiteDatabase _db;
        private readonly ILiteCollection<BsonDocument> _events;
        private readonly object _lock = new object();

        public LiteDBStorage(string path)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            _db = new LiteDatabase(new ConnectionString { Filename = path });
            _events = _db.GetCollection<BsonDocument>(COLLECTION, BsonAutoId.Int32);
        }

        public int TotalItems
        {
            get
            {
                lock (_lock)
                    return _events.Count();
            }
        }

        public void Put(string item)
        {
            lock (_lock)
                _events.Insert(new BsonDocument { ["item"] = item });
        }

        public List<StorageRecord> TakeFirst(int count)
        {
            lock (_lock)
                return _events.Query().OrderBy("_id").Limit(count).ToList().Select(ToRecord).ToList();
        }

        public List<StorageRecord> TakeLast(int count)
        {
            lock (_lock)
                return _events.Query().OrderByDescending("_id").Limit(count).ToList().Select(ToRecord).Reverse().ToList();
        }

        public bool Delete(List<string> ids)
        {
            lock (_lock)
            {
                var deleted = 0;
                foreach (var id in ids)
                {
                    if (_events.Delete(new BsonValue(int.Parse(id))))
                        deleted++;
                }
                return deleted == ids.Count;
            }
        }

        public void Dispose()
        {
            _db.Dispose();
        }

        private static StorageRecord ToRecord(BsonDocument doc)
        {
            return new StorageRecord { Id = doc["_id"].AsInt32.ToString(), Item = doc["item"].AsString };
        }
    }
}
