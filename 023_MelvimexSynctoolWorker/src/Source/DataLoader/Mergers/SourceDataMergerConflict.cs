/*
 * Merges resources by keeping the earlier one, but reports an error whenever both sides are
 * present, so a duplicate is flagged rather than resolved silently.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Mergers
{
    internal class SourceDataMergerConflict : SourceDataMerger
    {
        public SourceDataMergerConflict(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings, Infrastructure.TypeRegistery factories) : base(source, settings, factories)
        {
        }

        protected override Resource MergeOne(Resource previous, Resource added, ISyncProgress progress)
        {
            if (previous != null && added != null) progress.ReportError($"Conflicting items while merging: {previous.ToShortString()} and {added.ToShortString()}", true, EEventId.SourceMergeConflictError);
            // When only one side exists it is returned as is; both null gives null.
            return previous ?? added;
        }

    }
}
