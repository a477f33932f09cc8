/*
 * One factory builds four comparer workers, each given the same settings and the shared _factories
 * registry; the mapper, safety checker and changes checker are explicit interface implementations,
 * so they are reached only through the matching IFactory<T> type.
 */
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Comparer
{
    internal class ComparerFactory : FactoryBase<IResourceComparer>, IFactory<IResourceMapper>, IFactory<ISafetyChecker>, IFactory<IChangesChecker>
    {
        public override IResourceComparer Create(SyncSettings settings)
        {
            return new ResourceComparer(settings, _factories);
        }

        IResourceMapper IFactory<IResourceMapper>.Create(SyncSettings settings) => new ResourceMapper(settings, _factories);
        ISafetyChecker IFactory<ISafetyChecker>.Create(SyncSettings settings) => new SafetyChecker(settings, _factories);
        IChangesChecker IFactory<IChangesChecker>.Create(SyncSettings settings) => new ChangesChecker(settings, _factories);
    }
}
