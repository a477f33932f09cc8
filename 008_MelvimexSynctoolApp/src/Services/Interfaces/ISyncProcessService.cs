/*
 * Sync process contract obtained per SyncSettings from IWorkerService: phases named by
 * ESyncProcessPhase are started or invalidated, optionally for one SourceSettings, and their
 * outputs (source and target resources, changes, trial-run and update results) appear as nullable
 * properties next to a step list and safety overrides.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Comparer;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source;

namespace Melvimex.Synctool.App.Services.Interfaces
{
    public interface ISyncProcessService
    {
        ResourceChanges? Changes { get; }
        SafetyOverrides SafetyOverrides { get; }
        SourceResources? Source { get; }
        List<SyncProcessStep> Steps { get; }
        TargetResources? Target { get; }
        UpdateResults? TrialRunResults { get; }
        UpdateResults? UpdateResults { get; }

        /// <summary>
        /// Returns the example file as raw bytes for the given source and example type.
        /// </summary>
        byte[] CreateExcelExample(SourceSettings source, ESourceExampleType fileType);
        SourceResources GetSource(SourceSettings source);
        void InvalidatePhase(ESyncProcessPhase phase, SourceSettings? source = null);
        /// <summary>
        /// The source argument defaults to null; the task yields a bool for the phase run.
        /// </summary>
        Task<bool> StartPhase(ESyncProcessPhase phase, SourceSettings? source = null);
        Task<bool> TestEmailReport();
        Task<bool> TestSourceConnection(SourceSettings source);
        Task<bool> TestTargetConnection();
    }
}
