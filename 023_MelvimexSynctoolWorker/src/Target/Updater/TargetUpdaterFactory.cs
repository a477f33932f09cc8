/*
 * Builds updaters from sync settings. ITargetUpdater requests return the SCIM updater, the
 * trial-run interface returns TargetUpdaterTrialRun without using the settings, and IUpdater
 * returns an Updater sharing the factory registry.
 */
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target.Updater.SCIM;

namespace Melvimex.Synctool.Worker.Target.Updater
{
    internal class TargetUpdaterFactory : FactoryBase<ITargetUpdater>, IFactory<ITargetUpdaterTrialRun>, IFactory<IUpdater>
    {
        public override ITargetUpdater Create(SyncSettings settings)
            => new SCIMTargetUpdater(settings, _factories);

        ITargetUpdaterTrialRun IFactory<ITargetUpdaterTrialRun>.Create(SyncSettings settings)
            => new TargetUpdaterTrialRun();

        IUpdater IFactory<IUpdater>.Create(SyncSettings settings)
            => new Updater(_factories, settings);
    }
}
