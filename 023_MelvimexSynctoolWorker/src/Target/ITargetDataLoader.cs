/*
 * Target-side counterpart of ISourceDataLoader: it loads target resources asynchronously, tests
 * the connection and is disposable.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source;

namespace Melvimex.Synctool.Worker.Target
{
    interface ITargetDataLoader : IDisposable
    {
        Task<TargetResources> Load(ISyncProgress progress);
        Task<bool> TestConnection(ISyncProgress progress);
    }
}
