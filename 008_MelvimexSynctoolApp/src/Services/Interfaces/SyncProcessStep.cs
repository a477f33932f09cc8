/*
 * One step of a sync run, as carried by ProcessStepsChangedEvent. State starts as Pending, and
 * Phase and Source tie the step to a phase and a source.
 */
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    public class SyncProcessStep
    {
        public string Description { get; set; }

        public ESyncProcessState State { get; set; } = ESyncProcessState.Pending;


        public ESyncProcessPhase Phase { get; set; }

        public SourceSettings Source { get; set; }
    }
}
