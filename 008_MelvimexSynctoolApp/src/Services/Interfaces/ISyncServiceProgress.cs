using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Serializer;

namespace Melvimex.Synctool.App.Services.Interfaces
{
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
