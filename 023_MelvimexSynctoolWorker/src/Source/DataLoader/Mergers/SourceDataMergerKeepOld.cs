/*
 * Merges resources by keeping the earlier one; the added one is used only when there was no
 * earlier one, and both missing gives null.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader.Mergers
{
    internal class SourceDataMergerKeepOld : SourceDataMerger
    {
        public SourceDataMergerKeepOld(Settings.Current.SourceSettings source, Settings.Current.SyncSettings settings, Infrastructure.TypeRegistery factories) : base(source, settings, factories)
        {
        }

        protected override Resource MergeOne(Resource previous, Resource added, ISyncProgress progress)
        {
            return previous ?? added;
        }
    }
}
