/*
 * Builds a VersionChecker from the given settings and the factory registry this factory holds.
 */
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Target.Version
{
    internal class VersionCheckerFactory : FactoryBase<IVersionChecker>
    {
        public override IVersionChecker Create(SyncSettings settings)
        {
            return new VersionChecker(settings, _factories);
        }
    }
}
