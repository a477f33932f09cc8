/*
 * Holds a SyncWorker and its VersionCheckResult and builds an ISyncProcessService for a given
 * SyncSettings.
 */
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    public interface IWorkerService
    {
        VersionCheckResult VersionCheckResult { get; }
        SyncWorker Worker { get; }

        void CheckVersion();
        ISyncProcessService GetSyncProcessService(SyncSettings settings);
    }
}
