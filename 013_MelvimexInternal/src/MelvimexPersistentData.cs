/*
 * Stores string key-value pairs grouped into buckets. Each bucket is kept in memory and mirrored
 * to a JSON file named after the bucket in one folder. Initialize loads every .json file, then
 * deletes files not written within the lifetime limit while keeping their contents in memory. Set
 * and Remove change memory under the dictionary lock and schedule a background write. That write
 * saves buckets flagged as changed and deletes the files of buckets that have become empty. The
 * monitor on _data guards the in-memory map, and the async lock keeps loading, bucket deletion and
 * writing from touching files at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Melvimex.Collections;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Utils;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal
{
    /// <summary>
    /// Persistent data implementation for Melvimex.
    /// </summary>
    public class MelvimexPersistentData : IPersistentData, IDisposable
    {
        private readonly string _folderPath;
        /// <summary>
        /// Maps bucket names to their entries. It is also the monitor object for every in-memory
        /// access.
        /// </summary>
        private readonly Dictionary<string, Data> _data = new Dictionary<string, Data>();

        private readonly SimpleAsyncLock _writeReadLock = new SimpleAsyncLock();

        /// <summary>Initializes a new instance of the <see cref="MelvimexPersistentData"/> class.</summary>
        /// <param name="folderPath">The folder path.</param>
        public MelvimexPersistentData(string folderPath)
        {
            _folderPath = folderPath;
        }

        /// <summary>Clears the loaded data.</summary>
        void IDisposable.Dispose()
        {
            // Clears only the in-memory data; files on disk are kept.
            lock (_data)
            {
                _data.Clear();
            }
        }

        /// <summary>Gets the specified key.</summary>
        /// <param name="bucket">The bucket.</param>
        /// <param name="key">The key.</param>
        public string Get(string bucket, string key)
        {
            lock (_data)
            {
                // Returns null for a missing bucket as well as for a missing key.
                return _data.ContainsKey(bucket) ? _data[bucket].Get(key) : null;
            }
        }

        /// <summary>Gets all entries for a specified key.</summary>
        /// <param name="key">The key.</param>
        /// <returns>Enumerable of all entries</returns>
        public IEnumerable<KeyValuePair<string, string>> GetAll(string key)
        {
            lock (_data)
            {
                // ToList runs inside the lock, so callers get a snapshot. Example: buckets a{x:1}
                // and b{y:2} give [(a,1)] for key "x".
                return _data.Where(d => d.Value.ContainsKey(key)).Select(d => new KeyValuePair<string, string>(d.Key, d.Value.Get(key))).ToList();
            }
        }

        /// <summary>Removes the specified bucket.</summary>
        /// <param name="bucket">The bucket.</param>
        public bool Remove(string bucket)
        {
            // Takes the async lock before the monitor, in the same order as Initialize and
            // WriteData. The file is deleted directly rather than through a write, and a failed
            // delete is logged while the bucket is still dropped from memory.
            using (_writeReadLock.Lock())
            lock (_data)
            {
                try
                {
                    File.Delete(Path.Combine(_folderPath, bucket + ".json"));
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
                return _data.Remove(bucket);
            }
        }

        /// <summary>Removes the specified key.</summary>
        /// <param name="bucket">The bucket.</param>
        /// <param name="key">The key.</param>
        public bool Remove(string bucket, string key)
        {
            var result = false;
            lock (_data)
            {
                if (_data.ContainsKey(bucket))
                {
                    result = _data[bucket].Remove(key);
                    // A write is scheduled whenever the bucket exists. If the key was absent, that
                    // write finds no changed bucket and saves nothing.
                    SyncData();
                }
            }

            return result;
        }

        /// <summary>Sets the specified bucket.</summary>
        /// <param name="bucket">The bucket.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public string Set(string bucket, string key, string value)
        {
            lock (_data)
            {
                if (!_data.ContainsKey(bucket))
                {
                    // A new Data starts flagged as changed. If the first Set gives a blank value,
                    // the bucket stays empty and the next write deletes any file with that name.
                    _data[bucket] = new Data();
                }

                var old = _data[bucket].Set(key, value);

                SyncData();

                return old;
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            using (_writeReadLock.Lock())
            {
                GeneralUtils.CreateFolderAndCheckPermissions(_folderPath);

                // Files are listed once and the same list is used for both loading and expiry.
                var files = Directory.EnumerateFiles(_folderPath);

                lock (_data)
                {
                    foreach (var file in files)
                    {
                        if (!file.EndsWith(".json"))
                        {
                            continue;
                        }

                        try
                        {
                            var text = File.ReadAllText(file);

                            var bucket = Path.GetFileNameWithoutExtension(file);
                            // The bucket name is the file name without extension, so
                            // "settings.json" loads as bucket "settings". A file that cannot be
                            // read is logged and no bucket is created for it.
                            _data[bucket] = new Data(text);
                        }
                        catch (Exception ex)
                        {
                            MelvimexCore.Get<ILogger>().LogException(ex);
                        }
                    }
                }

                // Expired files are deleted after loading, so their data stays available for this
                // session and is written again only if it changes.
                foreach (var file in files)
                {
                    if (!file.EndsWith(".json"))
                    {
                        continue;
                    }

                    try
                    {
                        var fi = new FileInfo(file);
                        // Falls back to the creation time when the last-write time is the default
                        // value.
                        var lastUsed = fi.LastWriteTime == default(DateTime) ? fi.CreationTime : fi.LastWriteTime;

                        if (DateTime.Now - lastUsed > Common.Resources.PersistentDataLifeTime)
                        {
                            File.Delete(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex);
                    }
                }
            }
        }

        private void SyncData()
        {
            // The caller does not wait for the write. Each change schedules its own write, so
            // several may be queued, and later ones find nothing left to save.
            MelvimexCore.Get<ITaskScheduler>().RunAndForget(() =>
            {
                WriteData();
            });
        }

        private void WriteData()
        {
            // If the lock is not free within 1 second, this write is skipped. The Changed flags
            // stay set and another write is scheduled, so the buckets are written later.
            using (var tryLock = _writeReadLock.Lock(TimeSpan.FromSeconds(1)))
            {
                if (!tryLock.HasLock)
                {
                    MelvimexCore.Get<ILogger>().LogMessage("Could not get a read-write lock on persistent data", Common.Types.ELogLevel.Verbose);
                    SyncData();
                    return;
                }

                // The folder is created again in case it was removed after Initialize.
                GeneralUtils.CreateFolderAndCheckPermissions(_folderPath);

                var dataOnFiles = new List<KeyValuePair<string, string>>();
                var removeFiles = new List<string>();
                lock (_data)
                {
                    // GetSerialized clears Changed while the monitor is held. A change made after
                    // this snapshot sets the flag again, so the next scheduled write picks it up.
                    dataOnFiles = _data.Where(d => d.Value.Changed && !d.Value.IsEmpty).Select(d => new KeyValuePair<string, string>(d.Key, d.Value.GetSerialized())).ToList();
                    // Empty buckets stay in the dictionary with Changed still set, so every later
                    // pass lists them again. The File.Exists check means those repeat passes
                    // delete nothing.
                    removeFiles = _data.Where(d => d.Value.Changed && d.Value.IsEmpty).Select(d => d.Key).ToList();
                }

                foreach (var pair in dataOnFiles)
                {
                    try
                    {
                        File.WriteAllText(Path.Combine(_folderPath, pair.Key + ".json"), pair.Value);

                        MelvimexCore.Get<ILogger>().LogMessage($"Data with {pair.Key} has been persisted to {_folderPath}", Common.Types.ELogLevel.Verbose);
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex);
                    }
                }

                foreach (var file in removeFiles)
                {
                    try
                    {
                        var fileName = Path.Combine(_folderPath, file + ".json");

                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);

                            MelvimexCore.Get<ILogger>().LogMessage($"File {fileName} has been deleted", Common.Types.ELogLevel.Verbose);
                        }
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Holds one bucket's entries and a flag telling whether they differ from what was last
        /// loaded or serialized.
        /// </summary>
        private class Data
        {
            public bool Changed { get; private set; }
            public bool IsEmpty => _data.Count == 0;

            private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

            public Data()
            {
                Changed = true;
            }

            public Data(string source)
            {
                // Data loaded from disk starts with no pending changes.
                Changed = false;
                try
                {
                    // Invalid JSON is logged, and an empty dictionary is used. A JSON null also
                    // produces null and is replaced the same way.
                    _data = (Dictionary<string, string>)JsonConvert.DeserializeObject(source, typeof(Dictionary<string, string>));
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }

                if (_data == null)
                {
                    _data = new Dictionary<string, string>();
                }
            }

            public bool ContainsKey(string key)
            {
                return _data.ContainsKey(key);
            }

            public string Get(string key)
            {
                if (!_data.ContainsKey(key))
                {
                    return null;
                }

                return _data[key];
            }

            public string GetSerialized()
            {
                Changed = false;
                return JsonConvert.SerializeObject(_data);
            }

            public bool Remove(string key)
            {
                var removeResult = _data.Remove(key);
                // Changed is only set when a key was actually removed.
                Changed |= removeResult;

                return removeResult;
            }

            public string Set(string key, string value)
            {
                string old = null;

                if (_data.ContainsKey(key))
                {
                    // For an existing key the flag is set only if the value differs; setting "a"
                    // to its current "1" leaves it unchanged. A new key always sets the flag, even
                    // when the value is blank and nothing gets stored.
                    Changed = Changed || _data[key] != value;
                    old = _data[key];
                }
                else
                {
                    Changed = true;
                }

                // A blank or whitespace value removes the key, so Set doubles as delete and still
                // returns the previous value.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _data[key] = value;
                }
                else
                {
                    _data.Remove(key);
                }

                return old;
            }
        }
    }
}
