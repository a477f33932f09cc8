using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    /// <summary>
    /// The progress of one run handed out by IProgressService.CreateProgress: passed to the worker as its
    /// ISyncProgress; disposing it ends the run.
    /// </summary>
    public interface ISyncServiceProgress : ISyncProgress, IDisposable
    {
    }

    /// <summary>
    /// Values are implicit and follow declaration order; inserting or reordering members shifts
    /// later numbers.
    /// </summary>
    public enum ESyncProcessPhase
    {
        LoadSource,
        LoadSources,
        LoadTarget,
        Compare,
        Update,
        UpdateTrialRun,
        Report,
    }
    /// <summary>
    /// Skipped is the zero default value.
    /// </summary>
    public enum ESyncProcessState
    {
        Skipped,
        Pending,
        Busy,
        WaitingForinput,
        Success,
        Error
    }
}
