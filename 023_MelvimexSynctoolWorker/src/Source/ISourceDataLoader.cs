/*
 * Loads source resources asynchronously and tests the source connection with a bool result. It is
 * disposable, so whoever creates it must dispose it.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.Worker.Source
{
    interface ISourceDataLoader : IDisposable
    {
        Task<SourceResources> Load(ISyncProgress progress);
        Task<bool> TestConnection(ISyncProgress progress);
    }
}
