/*
 * Shared by all factories: initializes from a TypeRegistery and returns a bool.
 */
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Infrastructure
{
    interface IFactoryBase
    {
        bool Initialize(TypeRegistery factories);
    }
}
