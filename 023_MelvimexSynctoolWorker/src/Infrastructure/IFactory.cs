/*
 * Extends IFactoryBase with creation of a C from the sync settings.
 */
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Infrastructure
{
    interface IFactory<C> : IFactoryBase
    {
        C Create(SyncSettings settings);
    }
}
