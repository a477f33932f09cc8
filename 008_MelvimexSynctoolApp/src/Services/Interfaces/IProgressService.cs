/*
 * Progress contracts: ILoggerService returns log items as a read-only list, and IProgressService
 * exposes the current SyncProgress, an in-progress flag, the last status and logs, and creates
 * disposable per-run progress objects.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Source;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    internal interface ILoggerService
    {
        IReadOnlyList<LogItem> GetLogs();
    }
    public interface IProgressService
    {
        SyncProgress CurrentProgress { get; }
        bool InProgress { get; }
        ProgressStatus LastStatus { get; }
        List<ProgressLogData> Logs { get; }
        ISyncServiceProgress CreateProgress();
    }
}
