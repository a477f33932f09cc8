/*
 * Declares one check over computed resource changes, reporting through a progress object.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Comparer
{
    interface IChangesChecker
    {
        void Check(ResourceChanges changes, ISyncProgress progress);
    }
}
