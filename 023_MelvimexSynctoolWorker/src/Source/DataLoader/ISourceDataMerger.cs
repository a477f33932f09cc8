/*
 * Merges an added SourceResources into a previous one and returns a SourceResources result.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Source.DataLoader
{
    interface ISourceDataMerger
    {
        SourceResources Merge(SourceResources previous, SourceResources added, ISyncProgress progress);
    }
}
