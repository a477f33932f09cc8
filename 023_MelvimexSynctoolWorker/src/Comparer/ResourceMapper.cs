/*
 * Keeps a persistent map from source InternalId to target InternalId in the file named by
 * SourceTargetMapFile. Map uses that file to pair source groups, users and member users with
 * target users or groups. Store rereads the file and appends only pairs that clash with nothing
 * already recorded. Both go through LoadMap, and a null result from it (no file configured, file
 * missing or unparsable) makes Map return an empty mapping and Store start from an empty one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Comparer
{
    internal class ResourceMapper : WorkerBase, IResourceMapper
    {
        public ResourceMapper(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
        }

        public Dictionary<Resource, Resource> Map(SourceResources source, TargetResources target, ISyncProgress progress)
        {
            Dictionary<Resource, Resource> sourceTargetMapping = new Dictionary<Resource, Resource>();

            var map = LoadMap(progress);
            progress.Report(0.5);

            if (map != null)
            {
                // Member users are pulled out of every group and de-duplicated, so users known
                // only through group membership can also be mapped.
                List<Resource> sourceMembers = source.Groups.SelectMany(g => g.Members).Where(m => m is MemberUser).Distinct().ToList();
                // Resources with a blank InternalId are dropped because the file is keyed by id.
                IEnumerable<Resource> sourceResources = source.Groups.Cast<Resource>().Concat(source.Users).Concat(sourceMembers).Where(r => !string.IsNullOrWhiteSpace(r.InternalId));
                // Target users and groups share one id key space; ToDictionary throws if two of
                // them have the same InternalId.
                Dictionary<string, Resource> targetResources = target.Users.Cast<Resource>().Concat(target.Groups).Where(r => !string.IsNullOrWhiteSpace(r.InternalId)).ToDictionary(r => r.InternalId);

                foreach (var sourceResource in sourceResources)
                {
                    // A pair is made only when the file names this source id and that target id
                    // still exists among the target resources.
                    if (map.ContainsKey(sourceResource.InternalId) && targetResources.ContainsKey(map[sourceResource.InternalId]))
                    {
                        var targetResource = targetResources[map[sourceResource.InternalId]];
                        // Indexer assignment tolerates a source resource that appears twice, for
                        // instance as a user and as a group member.
                        sourceTargetMapping[sourceResource] = targetResource;
                        _logger.Log($"Found target ({targetResource.ToShortString()}) source ({sourceResource.ToShortString()}) mapping from file", ESyncLogLevel.Trace);
                    }
                }
            }

            progress.Report(1.0);
            return sourceTargetMapping;
        }

        public void Store(ResourceChanges changes, ISyncProgress progress)
        {
            if (!string.IsNullOrWhiteSpace(_settings.SourceTargetMapFile))
            {
                progress.ReportStatus("Writing mapping to file", EEventId.MapperStoreWrite);

                // The file is reread so that new pairs are checked against what it holds now, not
                // against what Map saw earlier.
                var map = LoadMap(progress) ?? new Dictionary<string, string>();
                // Target ids already claimed in the file, used to skip a pair whose target belongs
                // to another source id.
                HashSet<string> targetIds = map.Values.ToHashSet();

                Dictionary<string, string> addPairs = new Dictionary<string, string>();
                HashSet<string> addTargetIds = new HashSet<string>();

                foreach (var pair in changes.SourceTargetMapping)
                {
                    if (!string.IsNullOrWhiteSpace(pair.Key.InternalId) && !string.IsNullOrWhiteSpace(pair.Value.InternalId))
                    {
                        // A recorded source id is never rewritten; a different target is only
                        // logged as a warning.
                        if (map.ContainsKey(pair.Key.InternalId))
                        {
                            _logger.Log($"Source ({pair.Key.ToShortString()}) target ({pair.Value.ToShortString()}) already in mapping", ESyncLogLevel.Trace);
                            if (map[pair.Key.InternalId] != pair.Value.InternalId)
                            {
                                _logger.Log($"Source ({pair.Key.ToShortString()}) target ({pair.Value.ToShortString()}) mapping changed", ESyncLogLevel.Warning);
                            }
                        }
                        else if (targetIds.Contains(pair.Value.InternalId))
                        {
                            _logger.Log($"Source ({pair.Key.ToShortString()}) target ({pair.Value.ToShortString()}) mapping for target changed", ESyncLogLevel.Warning);
                        }
                        else if (addPairs.ContainsKey(pair.Key.InternalId) || addTargetIds.Contains(pair.Value.InternalId))
                        {
                            // Within one Store call the first pair for a source id or target id
                            // wins, and later ones are skipped.
                            _logger.Log($"Source ({pair.Key.ToShortString()}) target ({pair.Value.ToShortString()}) mapping multiple new entries", ESyncLogLevel.Warning);
                        }
                        else
                        {
                            _logger.Log($"Source ({pair.Key.ToShortString()}) target ({pair.Value.ToShortString()}) mapping added to file mapping", ESyncLogLevel.Trace);
                            addPairs[pair.Key.InternalId] = pair.Value.InternalId;
                            addTargetIds.Add(pair.Value.InternalId);
                        }
                    }
                }

                // Each line is written as timestamp,sourceId,targetId; LoadMap reads only the
                // second and third fields.
                var dateString = DateTimeOffset.Now.ToUniversalTime().ToString();
                var lines = addPairs.Select(p => dateString + "," + p.Key + "," + p.Value).ToList();

                //only new pairs are added, so appending should be ok
                try
                {
                    // Appending creates the file if it does not exist; a write failure is logged
                    // as a warning and not rethrown.
                    File.AppendAllLines(_settings.SourceTargetMapFile, lines);
                }
                catch (Exception ex)
                {
                    _logger.LogError("", ex, ESyncLogLevel.Warning);
                }
            }

            progress.Report(1.0);
        }

        private Dictionary<string, string> LoadMap(ISyncProgress progress)
        {
            if (!string.IsNullOrWhiteSpace(_settings.SourceTargetMapFile))
            {
                if (!File.Exists(_settings.SourceTargetMapFile))
                {
                    _logger.Log($@"SourceTargetMapFile not found {_settings.SourceTargetMapFile}", ESyncLogLevel.Warning);
                }
                else
                {
                    try
                    {
                        var lines = File.ReadAllLines(_settings.SourceTargetMapFile);
                        // For example, a line "stamp,S1,T1" gives S1 -> T1. A repeated source id
                        // or a line with fewer than three fields throws, and the catch below turns
                        // that into a reported error and a null map.
                        var map = lines.Select(l => l.Split(',')).ToDictionary(l => l[1], l => l[2]);
                        return map;
                    }
                    catch (Exception ex)
                    {
                        progress.ReportError($@"SourceTargetMapFile cannot be opened {_settings.SourceTargetMapFile}", true, EEventId.MapperLoadError);
                        _logger.LogError($@"SourceTargetMapFile cannot be opened {_settings.SourceTargetMapFile}", ex, ESyncLogLevel.Warning);
                    }
                }
            }

            // Null means no usable map, as distinct from an existing empty file, which yields an
            // empty dictionary.
            return null;
        }
    }
}
