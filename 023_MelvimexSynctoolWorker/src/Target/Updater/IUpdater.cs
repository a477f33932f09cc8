/*
 * Runs the given ResourceChanges through an ITargetUpdater and returns the UpdateResults,
 * reporting progress.
 */
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Target.Updater
{
    interface IUpdater
    {
        Task<UpdateResults> Update(ResourceChanges changes, ITargetUpdater uupdater, ISyncProgress progress);
    }
}
