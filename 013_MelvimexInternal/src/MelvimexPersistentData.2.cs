/*
 * Keeps string key-value pairs grouped into named buckets in memory, and mirrors each bucket to a
 * .json file named after it in one folder. Initialize must run first: it creates the folder, loads
 * every such file into a bucket, then deletes files older than the configured lifetime. Set and
 * key-level Remove change memory under a monitor on the bucket map, then hand WriteData to the
 * task scheduler; WriteData writes changed buckets and deletes the files of changed empty ones.
 * The monitor guards the map and the async lock keeps file work from overlapping; code that takes
 * both takes the async lock first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Melvimex.Collections;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Configuration;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal
{
    public class MelvimexPersistentData : IPersistentData, IDisposable
    {
        #region Private fields

        private string _folderPath;
        /// <summary>
        /// Maps each bucket name to its values; every read or change of it happens inside a lock on
        /// this map.
        /// </summary>
        private readonly Dictionary<string, Data> _data = new Dictionary<string, Data>();
        /// <summary>
        /// Serializes file access among Initialize, bucket-level Remove and WriteData.
        /// </summary>
        private readonly SimpleAsyncLock _writeReadLock = new SimpleAsyncLock();

        #endregion Private fields

        public MelvimexPersistentData(string folderPath)
        {
            this._folderPath = folderPath;
        }

        /// <summary>
        /// Clears only memory; files on disk are left as they are.
        /// </summary>
        void IDisposable.Dispose()
        {
            _data.Clear();
        }

        public string Get(string bucket, string key)
        {
            lock (_data)
            {
                return _data.ContainsKey(bucket) ? _data[bucket].Get(key) : null;
            }
        }

        /// <summary>
        /// Returns bucket-name and value pairs for the buckets holding the key, copied into a list
        /// inside the lock so the caller gets a snapshot.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetAll(string key)
        {
            lock (_data)
            {
                return _data
                    .Where(d => d.Value.ContainsKey(key))
                    .Select(d => new KeyValuePair<string, string>(d.Key, d.Value.Get(key)))
                    .ToList();
            }
        }

        /// <summary>
        /// Deletes the file at once rather than through WriteData, and File.Delete does not throw
        /// for a missing file. The result tells only whether the bucket was in memory.
        /// </summary>
        public bool Remove(string bucket)
        {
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

        public bool Remove(string bucket, string key)
        {
            bool result = false;

            lock (_data)
            {
                if (_data.ContainsKey(bucket))
                {
                    result = _data[bucket].Remove(key);
                    // A write is scheduled whenever the bucket exists, even if the key was not
                    // there.
                    SyncData();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the previous value, or null. A new bucket starts out marked changed, so Set(b,
        /// k, "  ") on an unknown bucket leaves an empty changed bucket whose file WriteData then
        /// deletes.
        /// </summary>
        public string Set(string bucket, string key, string value)
        {
            lock (_data)
            {
                if (!_data.ContainsKey(bucket))
                {
                    _data[bucket] = new Data();
                }

                var result = _data[bucket].Set(key, value);
                SyncData();

                return result;
            }
        }

        #region Internal methods

        public void Initialize()
        {
            using (_writeReadLock.Lock())
            {
                GeneralUtils.CreateFolderAndCheckPermissions(_folderPath);

                IEnumerable<string> files = null;

                lock (_data)
                {
                    // EnumerateFiles is lazy, so the cleanup loop below reads the directory again.
                    // The ending check is case-sensitive, so .JSON files are skipped.
                    files = Directory.EnumerateFiles(_folderPath);
                    foreach (var fullFileName in files)
                    {
                        if (fullFileName.EndsWith(".json"))
                        {
                            try
                            {
                                var content = File.ReadAllText(fullFileName);
                                var bucket = Path.GetFileNameWithoutExtension(fullFileName);
                                // A file that fails to read is logged and skipped. Unreadable JSON
                                // still gives an empty bucket, because Data(string) catches that
                                // error itself.
                                _data[bucket] = new Data(content);
                            }
                            catch (Exception ex)
                            {
                                MelvimexCore.Get<ILogger>().LogException(ex);
                            }
                        }
                    }
                }

                // Clean up the cache after a while.
                foreach (string fullFileName in files)
                {
                    if (fullFileName.EndsWith(".json"))
                    {
                        try
                        {
                            FileInfo fileInfo = new FileInfo(fullFileName);
                            // Age comes from the last write time, or from the creation time when
                            // that is unset. A deleted file's bucket stays loaded and unchanged,
                            // so it is not written again until it is modified.
                            DateTime lastAccess = fileInfo.LastWriteTime == default(DateTime) ? fileInfo.CreationTime : fileInfo.LastWriteTime;
                            if (DateTime.Now - lastAccess > Resources.PersistentDataLifeTime)
                            {
                                File.Delete(fullFileName);
                            }
                        }
                        catch (Exception ex)
                        {
                            MelvimexCore.Get<ILogger>().LogException(ex);
                        }
                    }
                }
            }
        }

        void SyncData()
        {
            // This is called with the monitor held and only hands WriteData to the scheduler.
            // WriteData takes the async lock before the monitor, keeping the same order as the
            // other methods that hold both.
            MelvimexCore.Get<ITaskScheduler>().RunAndForget(() => { WriteData(); });
        }

        void WriteData()
        {
            // If the lock cannot be taken within one second, this write is skipped. The changed
            // flags stay set and another sync is scheduled, so the data is written later.
            using (var lockResult = _writeReadLock.Lock(TimeSpan.FromSeconds(1)))
            {
                if (!lockResult.HasLock)
                {
                    MelvimexCore.Get<ILogger>().LogMessage("Could not get a read-write lock on persistent data", ELogLevel.Verbose);
                    SyncData();
                    return;
                }

                GeneralUtils.CreateFolderAndCheckPermissions(_folderPath);

                List<KeyValuePair<string, string>> changedData = new List<KeyValuePair<string, string>>();
                List<string> deletedData = new List<string>();

                lock (_data)
                {
                    // Serialization happens inside the monitor so the snapshot is consistent; the
                    // disk writes happen after the monitor is released.
                    changedData = _data
                        .Where(d => d.Value.Changed && !d.Value.IsEmpty)
                        .Select(d => new KeyValuePair<string, string>(d.Key, d.Value.GetSerialized()))
                        .ToList();

                    // Empty buckets keep their changed flag, because only GetSerialized clears it,
                    // so they are listed on later writes too; the File.Exists check below makes
                    // repeats harmless.
                    deletedData = _data
                        .Where(d => d.Value.Changed && d.Value.IsEmpty)
                        .Select(d => d.Key)
                        .ToList();
                }

                foreach (var pair in changedData)
                {
                    try
                    {
                        File.WriteAllText(Path.Combine(_folderPath, pair.Key + ".json"), pair.Value);
                        MelvimexCore.Get<ILogger>().LogMessage($"Data with {pair.Key} has been persisted to {_folderPath}", ELogLevel.Verbose);
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex);
                    }
                }

                foreach (var deleted in deletedData)
                {
                    try
                    {
                        var fileName = Path.Combine(_folderPath, deleted + ".json");
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                            MelvimexCore.Get<ILogger>().LogMessage($"File {fileName} has been deleted", ELogLevel.Verbose);
                        }
                    }
                    catch (Exception ex)
                    {
                        MelvimexCore.Get<ILogger>().LogException(ex);
                    }
                }
            }
        }

        #endregion Internal methods

        class Data
        {
            public bool Changed { get; private set; }
            public bool IsEmpty => _data.Count == 0;

            private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

            internal Data()
            {
                Changed = true;
            }

            /// <summary>
            /// Starts unchanged, since it mirrors the file. If deserialization throws, the field
            /// keeps its initializer's empty map; JSON null yields null, which the check below
            /// replaces.
            /// </summary>
            internal Data(string source)
            {
                Changed = false;

                try
                {
                    _data = JsonConvert.DeserializeObject<Dictionary<string, string>>(source);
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
                return _data.ContainsKey(key) ? _data[key] : default;
            }

            /// <summary>
            /// Clears Changed as a side effect, so it should be called only when the result is
            /// going to be written.
            /// </summary>
            public string GetSerialized()
            {
                Changed = false;
                return JsonConvert.SerializeObject(_data);
            }

            public bool Remove(string key)
            {
                var removed = _data.Remove(key);
                Changed |= removed;

                return removed;
            }

            /// <summary>
            /// Blank values delete the key. Changed turns on for a new key, even one given a blank
            /// value, or for a different value. Example: with k = "a", Set(k, "a") keeps Changed as
            /// it was and returns "a", while Set(k, "") sets Changed and removes k.
            /// </summary>
            public string Set(string key, string value)
            {
                string previous = default;

                if (_data.ContainsKey(key))
                {
                    Changed = Changed || _data[key] != value;
                    previous = _data[key];
                }
                else
                {
                    Changed = true;
                }

                if (!string.IsNullOrWhiteSpace(value))
                {
                    _data[key] = value;
                }
                else
                {
                    _data.Remove(key);
                }

                return previous;
            }
        }
    }
}
