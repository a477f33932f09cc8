/*
 * Merges resources so the newly added one replaces the earlier one; the earlier one is kept only
 * when nothing was added, and both missing gives null.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Mergers
{
    internal class SourceDataMergerKeepNew : SourceDataMerger
    {
        public SourceDataMergerKeepNew(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings, Infrastructure.TypeRegistery factories) : base(source, settings, factories)
        {
        }

        protected override Resource MergeOne(Resource previous, Resource added, ISyncProgress progress)
        {
            return added ?? previous;
        }
    }
}
