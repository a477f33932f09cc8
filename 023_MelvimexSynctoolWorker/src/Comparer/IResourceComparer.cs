/*
 * Compares source resources with target resources and returns the resulting ResourceChanges,
 * reporting progress as it runs.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Comparer
{
    interface IResourceComparer
    {
        ResourceChanges Compare(SourceResources source, TargetResources target, ISyncProgress progress);
    }
}
