/*
 * Applies filters to source or target resources, with one overload per kind returning that kind,
 * while reporting progress.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Filters
{
    interface IFilterSet
    {
        SourceResources Apply(SourceResources resources, ISyncProgress progress);
        TargetResources Apply(TargetResources resources, ISyncProgress progress);
    }
}
