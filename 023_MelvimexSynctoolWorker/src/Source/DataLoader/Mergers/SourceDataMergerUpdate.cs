/*
 * Combines a previous and a new resource for the update merge: pairs of the same kind become
 * merged objects, a lone resource is kept as is, and pairs of mixed kinds are reported as errors.
 */
namespace Melvimex.Synctool.Worker.Source.DataLoader.Mergers
{
    using Melvimex.Synctool.Worker.Common;
    using Melvimex.Synctool.Worker.DataModel;
    using Melvimex.Synctool.Worker.Infrastructure;
    using Melvimex.Synctool.Worker.Settings.Current;

    internal class SourceDataMergerUpdate : SourceDataMerger
    {
        public SourceDataMergerUpdate(
            SourceSettings source,
            SyncSettings settings,
            TypeRegistery factories)
            : base(source, settings, factories)
        {
        }

        protected override Resource MergeOne(Resource previous, Resource added, ISyncProgress progress)
        {
            if (previous is User previousUser && added is User addedUser)
            {
                return new MergedUser(previousUser, addedUser);
            }
            
            if (previous is Group previousGroup && added is Group addedGroup)
            {
                return new MergedGroup(previousGroup, addedGroup);
            }

            // Both are present but of different kinds, so an error is reported and the previous
            // resource is kept.
            if (previous != null && added != null)
            {
                progress.ReportError(
                    "Unable to merge two resources of different type.",
                    true,
                    EEventId.SourceMergeUpdateError);
                return previous;
            }

            // One side is missing: e.g. a user absent from the new load keeps its previous
            // version, and a newly added user passes through unchanged.
            return previous ?? added;
        }
    }
}
