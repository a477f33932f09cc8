/*
 * Pairs source and target resources into a dictionary keyed by resource, and stores computed
 * changes. Both calls report through the given progress object.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Comparer
{
    interface IResourceMapper
    {
        Dictionary<Resource, Resource> Map(SourceResources source, TargetResources target, ISyncProgress progress);
        void Store(ResourceChanges changes, ISyncProgress progress);
    }
}
