/*
 * Checks computed changes in two ways. One call takes only the changes; the other takes the update
 * results together with those changes. Both take a block flag and report progress.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.Worker.Comparer
{
    interface ISafetyChecker
    {
        void Check(ResourceChanges changes, ISyncProgress progress, bool block);
        void DoubleCheck(UpdateResults updateResults, ResourceChanges changes, ISyncProgress progress, bool block);
    }
}
