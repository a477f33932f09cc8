/*
 * Like IFactory, but creation also receives the settings of one source.
 */
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Infrastructure
{
    interface ISourceFactory<C> : IFactoryBase
    {
        C Create(SourceSettings source, SyncSettings settings);
    }
}
