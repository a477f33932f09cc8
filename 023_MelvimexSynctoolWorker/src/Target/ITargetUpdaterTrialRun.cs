/*
 * A target updater that also accepts the full ResourceChanges through SetChanges.
 */
using System.Security.Cryptography.X509Certificates;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.Worker.Target
{
    interface ITargetUpdaterTrialRun : ITargetUpdater
    {
        void SetChanges(ResourceChanges changes);
    }
}
