/*
 * Merges a previously loaded set of users and groups with newly loaded ones, pairing each old
 * resource with its new counterpart and leaving the combination of each pair to the subclass's
 * MergeOne. Users and groups go through the same routine separately. Matching uses internal id
 * first and primary email second, and new resources with no previous match are merged against null
 * afterwards. Duplicate emails or ids in the new data stop the merge for that kind with an empty
 * result.
 */
namespace Melvimex.Synctool.Worker.Source.DataLoader.Mergers
{
    using System.Collections.Generic;
    using System.Linq;
    using Melvimex.Synctool.Worker.Common;
    using Melvimex.Synctool.Worker.DataModel;
    using Melvimex.Synctool.Worker.Extensions;
    using Melvimex.Synctool.Worker.Infrastructure;
    using Melvimex.Synctool.Worker.Settings.Current;

    internal abstract class SourceDataMerger : SourceWorkerBase, ISourceDataMerger
    {
        public SourceDataMerger(SourceSettings source, SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories)
        {
        }

        public SourceResources Merge(SourceResources previous, SourceResources added, ISyncProgress progress)
        {
            // The casts rely on MergeOne returning a User for user inputs and a Group for group
            // inputs; anything else makes Cast throw.
            var mergedUsers = this.MergeResources(previous.Users, added.Users, progress).Cast<User>()
                .ToList();
            var mergedGroups = this.MergeResources(previous.Groups, added.Groups, progress).Cast<Group>().ToList();
            return new SourceResources
                       {
                           Groups = mergedGroups,
                           Users = mergedUsers
                       };
        }

        private List<Resource> MergeResources(
            IEnumerable<Resource> previous,
            IEnumerable<Resource> added,
            ISyncProgress progress)
        {
            var mergedResources = new List<Resource>();
            // Checked before building the email dictionary, since ToDictionary would throw on a
            // repeated key.
            var duplicateEmails = added.GroupBy(x => x.PrimaryEmailAddress).Where(g => g.Count() > 1)
                .Select(g => g.Key).ToList();

            if (duplicateEmails.Any())
            {
                var duplicateEmailsStr = duplicateEmails.Select(s => s.Canonical).Stringify(",");
                progress.ReportError(
                    $"Duplicate email addresses detected in source ({this._source.Name}), they must be unique: {duplicateEmailsStr}.",
                    true,
                    EEventId.SourceMergeDuplicateEmail);
                return mergedResources;
            }

            var newResourcesByEmails = added.ToDictionary(k => k.PrimaryEmailAddress, v => v);

            // Blank ids are left out, so resources without an id never count as duplicates and can
            // still match by email.
            var duplicateIds = added.Where(u => !string.IsNullOrWhiteSpace(u.InternalId)).GroupBy(x => x.InternalId)
                .Where(g => g.Count() > 1).Select(g => g.Key).ToList();

            if (duplicateIds.Any())
            {
                var duplicateIdsStr = duplicateIds.Stringify(",");
                progress.ReportError(
                    $"Duplicate internal Id's detected in source ({this._source.Name}), they must be unique: {duplicateIdsStr}.",
                    true,
                    EEventId.SourceMergeDuplicateIds);
                return mergedResources;
            }

            var newResourcesByIds = added.Where(u => !string.IsNullOrWhiteSpace(u.InternalId))
                .ToDictionary(k => k.InternalId, v => v);

            var matched = new HashSet<Resource>();
            foreach (var previousResource in previous)
            {
                // An id match wins over an email match; e.g. a previous resource with id 7 pairs
                // with the new resource that has id 7 even if its email changed.
                var newResource = newResourcesByIds.Get(previousResource.InternalId) ??
                                  newResourcesByEmails.Get(previousResource.PrimaryEmailAddress);
                // A new resource claimed by two previous ones is reported, but merging still goes
                // on for both.
                if (newResource != null && !matched.Add(newResource))
                {
                    progress.ReportError(
                        $"Error during merging, resource matched twice: {newResource.ToShortString()}",
                        true,
                        EEventId.SourceMergeError);
                }

                // Previous resources with no counterpart are passed with a null added resource, so
                // the subclass decides whether they survive.
                var mergedResource = this.MergeOne(previousResource, newResource, progress);
                // Stops once progress says the sync cannot continue, returning what was merged so
                // far.
                if (!progress.CanContinue)
                {
                    break;
                }

                // A null result drops the resource from the output.
                if (mergedResource != null)
                {
                    mergedResources.Add(mergedResource);
                }
            }

            // Except removes every new resource already paired, leaving only those with no
            // previous version.
            foreach (var addedResource in added.Except(matched))
            {
                var mergedResource = this.MergeOne(null, addedResource, progress);
                if (!progress.CanContinue)
                {
                    break;
                }

                if (mergedResource != null)
                {
                    mergedResources.Add(mergedResource);
                }
            }

            return mergedResources;
        }

        protected abstract Resource MergeOne(Resource previous, Resource added, ISyncProgress progress);
    }
}
