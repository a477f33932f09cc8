/*
 * Normalizes source and target resource sets through two overloads, each returning a set of the
 * same kind as its input.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Comparer
{
    interface IResourceNormalizer
    {
        SourceResources Normalize(SourceResources resources, ISyncProgress progress);
        TargetResources Normalize(TargetResources resources, ISyncProgress progress);
    }
}
