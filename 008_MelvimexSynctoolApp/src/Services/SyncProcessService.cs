/*
 * Drives the synchronisation workflow behind the UI through a single worker process built from the
 * given settings. It keeps a list of steps: load target, one load per source, load all sources,
 * compare, trial run, update and report. StartPhase expands a requested phase through _phaseMap
 * into weighted progress steps, and each step runs DoPhase. DoPhase marks the matching step Busy,
 * calls the worker, then records Success, Error or Skipped and publishes ProcessStepsChangedEvent.
 * InvalidatePhase sets a phase and its dependent steps back to Pending and clears the safety
 * overrides. The step list is rebuilt from the settings at construction and whenever those same
 * settings are reported as changed.
 */
using Prism.Events;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Comparer;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source;

namespace Melvimex.Synctool.App.Services
{
    internal class SyncProcessService : ISyncProcessService
    {
        /// <summary>
        /// Contains the phases that depend on the key phase. When a phase completes it is reset
        /// together with all dependent phases.
        /// </summary>
        private static readonly Dictionary<ESyncProcessPhase, List<ESyncProcessPhase>> _dependentPhases = new()
        {
            {ESyncProcessPhase.LoadTarget, new() { ESyncProcessPhase.Compare, ESyncProcessPhase.Report, ESyncProcessPhase.Update, ESyncProcessPhase.UpdateTrialRun } },
            {ESyncProcessPhase.LoadSource, new() { ESyncProcessPhase.LoadSources, ESyncProcessPhase.Compare, ESyncProcessPhase.Report, ESyncProcessPhase.Update, ESyncProcessPhase.UpdateTrialRun } },
            {ESyncProcessPhase.LoadSources, new() { ESyncProcessPhase.Compare, ESyncProcessPhase.Report, ESyncProcessPhase.Update, ESyncProcessPhase.UpdateTrialRun } },
            {ESyncProcessPhase.Compare, new() { ESyncProcessPhase.Report, ESyncProcessPhase.Update, ESyncProcessPhase.UpdateTrialRun } },
            {ESyncProcessPhase.Report, new() { } },
            {ESyncProcessPhase.Update, new() { ESyncProcessPhase.Report } },
            { ESyncProcessPhase.UpdateTrialRun, new() { ESyncProcessPhase.Report, ESyncProcessPhase.Update } }
        };

        /// <summary>
        /// Defines which phases to run together with the defined phase.
        /// </summary>
        private static readonly Dictionary<ESyncProcessPhase, List<ESyncProcessPhase>> _phaseMap = new()
        {
            {ESyncProcessPhase.LoadTarget, new() { ESyncProcessPhase.LoadTarget } },
            {ESyncProcessPhase.LoadSource, new() { ESyncProcessPhase.LoadSource } },
            {ESyncProcessPhase.LoadSources, new() { ESyncProcessPhase.LoadSources } },
            {ESyncProcessPhase.Compare, new() { ESyncProcessPhase.LoadTarget, ESyncProcessPhase.LoadSources, ESyncProcessPhase.Compare } },
            {ESyncProcessPhase.Update, new() { ESyncProcessPhase.LoadTarget, ESyncProcessPhase.LoadSources, ESyncProcessPhase.Compare, ESyncProcessPhase.Update, ESyncProcessPhase.Report } },
            {ESyncProcessPhase.UpdateTrialRun, new() { ESyncProcessPhase.LoadTarget, ESyncProcessPhase.LoadSources, ESyncProcessPhase.Compare, ESyncProcessPhase.UpdateTrialRun } }
        };

        /// <summary>
        /// Contains the relative weight of the defined phases, on which the relative progress is
        /// based
        /// </summary>
        private static readonly Dictionary<ESyncProcessPhase, double> _phaseWeights = new()
        {
            {ESyncProcessPhase.LoadTarget, 1d },
            {ESyncProcessPhase.LoadSource, 1d },
            {ESyncProcessPhase.LoadSources, 0.5 },
            {ESyncProcessPhase.Compare, 0.5 },
            {ESyncProcessPhase.Report, 0.1 },
            {ESyncProcessPhase.Update, 2 },
            {ESyncProcessPhase.UpdateTrialRun, 0.5 }
        };

        private readonly IEventAggregator _eventAggregator;
        private readonly IProgressService _progressService;
        /// <summary>
        /// The same instance is assigned to the settings in the constructor, so clearing it in
        /// InvalidatePhase also clears what the settings see.
        /// </summary>
        private readonly SafetyOverrides _safetyOverrides;
        private readonly SyncSettings _settings;
        private readonly WorkerProcess _workerProcess;
        /// <summary>
        /// True while StartPhase awaits its steps; any other StartPhase call made meanwhile returns
        /// false without running anything.
        /// </summary>
        private bool _busy;

        public ResourceChanges Changes => _workerProcess.Changes;
        public SafetyOverrides SafetyOverrides => _safetyOverrides;
        public SourceResources Source => _workerProcess.Source;
        public TargetResources Target => _workerProcess.Target;
        public UpdateResults TrialRunResults => _workerProcess.TrialResults;
        public UpdateResults UpdateResults => _workerProcess.UpdateResults;

        /// <summary>
        /// RebuildPhases clears and refills this list in place, so the list reference never
        /// changes, but the step objects inside it are replaced.
        /// </summary>
        public List<SyncProcessStep> Steps { get; private set; } = new List<SyncProcessStep>();

        public SyncProcessService(SyncSettings settings, SyncWorker worker, IProgressService progressService, IEventAggregator eventAggregator)
        {
            _settings = settings;
            // One worker process is created per service and holds the loaded target, sources,
            // changes and results exposed by the properties above.
            _workerProcess = worker.CreateProcess(settings);
            _progressService = progressService;
            _safetyOverrides = new SafetyOverrides();
            _settings.SafetyOverrides = _safetyOverrides;
            _eventAggregator = eventAggregator;
            // The filter reacts only to events whose payload equals this service's settings.
            // Passing false for keepSubscriberReferenceAlive makes the subscription weak, and the
            // handler runs on the publisher's thread.
            _eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Subscribe(_ => RebuildPhases(), ThreadOption.PublisherThread, false, s => s == _settings);
            RebuildPhases();
        }

        public byte[] CreateExcelExample(SourceSettings source, ESourceExampleType fileType)
        {
            // The progress object is disposed when this method returns, after the example file has
            // been created.
            using var progress = _progressService.CreateProgress();
            return _workerProcess.CreateExampleSourceFile(source, progress, fileType);
        }

        public SourceResources GetSource(SourceSettings source)
        {
            return _workerProcess.Sources.Get(source);
        }

        public void InvalidatePhase(ESyncProcessPhase phase, SourceSettings source)
        {
            var stepsToReset = new List<SyncProcessStep>();
            // Example: invalidating Compare yields Report, Update, UpdateTrialRun and Compare.
            // Invalidating Report yields only Report, because its dependent list is empty.
            var phases = _dependentPhases[phase].Append(phase).Distinct();
            // Every invalidation clears both override collections, whatever the phase.
            _safetyOverrides.Features.Clear();
            _safetyOverrides.Required.Clear();

            foreach (var nextPhase in phases)
            {
                if (nextPhase == ESyncProcessPhase.LoadSource)
                {
                    // Only the step bound to the given source matches here. However, LoadSource
                    // lists LoadSources as a dependent, and that branch below resets every
                    // LoadSource step, so invalidating one source resets all source steps.
                    stepsToReset.AddRange(Steps.Where(s => s.Phase == ESyncProcessPhase.LoadSource && s.Source == source));
                }
                else if (nextPhase == ESyncProcessPhase.LoadSources)
                {
                    // source specific can also be in sources
                    stepsToReset.AddRange(Steps.Where(s => s.Phase == ESyncProcessPhase.LoadSource || s.Phase == ESyncProcessPhase.LoadSources));
                }
                else
                {
                    // Covers target, compare, trial run, update and report, each of which has
                    // exactly one step.
                    stepsToReset.AddRange(Steps.Where(s => s.Phase == nextPhase));
                }
            }

            stepsToReset.ForEach(s => s.State = ESyncProcessState.Pending);

            // Only the invalidated phase itself drops worker data. For dependent phases, and for
            // Update, UpdateTrialRun or Report, only the step states are reset.
            switch (phase)
            {
                case ESyncProcessPhase.LoadTarget:
                    _workerProcess.InvalidateTarget();
                    break;
                case ESyncProcessPhase.LoadSource:
                    _workerProcess.InvalidateSource(source);
                    break;
                case ESyncProcessPhase.LoadSources:
                    _workerProcess.InvalidateSources();
                    break;
                case ESyncProcessPhase.Compare:
                    _workerProcess.InvalidateChanges();
                    break;
                default:
                    break;
            }

            // Lets listeners refresh the steps that went back to Pending. A source step can appear
            // twice in this list.
            _eventAggregator.GetEvent<ProcessStepsChangedEvent>().Publish(stepsToReset);
        }

        /// <summary>
        /// Starts the defined phase. Source can be null is case of running synchronisation
        /// </summary>
        /// <param name="phase"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public async Task<bool> StartPhase(ESyncProcessPhase phase, SourceSettings source = null)
        {
            // Report is never started on its own and has no _phaseMap entry; it only runs as part
            // of Update.
            if (_busy || phase == ESyncProcessPhase.Report)
                return false;

            var steps = new ProgressSteps();
            var phaseSteps = _phaseMap[phase];

            foreach (var curPhase in phaseSteps)
            {
                // LoadSources expands into one LoadSource step per configured source, using the
                // LoadSource weight, followed by the LoadSources step itself. Example: Compare
                // with two sources adds weights 1, 1, 1, 0.5 and 0.5.
                if (curPhase == ESyncProcessPhase.LoadSources)
                {
                    _settings.Sources.ForEach(s => steps.AddStep(_phaseWeights[ESyncProcessPhase.LoadSource], p => DoPhase(p, ESyncProcessPhase.LoadSource, s), false));
                }

                // The foreach variable is fresh on each iteration, so each lambda keeps its own
                // phase. The caller's source is passed to every step, and the last argument is
                // true only for Report.
                steps.AddStep(_phaseWeights[curPhase], p => DoPhase(p, curPhase, source), curPhase == ESyncProcessPhase.Report);
            }

            // Kept alive until the awaited steps finish, because the method returns only after Go
            // completes.
            using var progress = _progressService.CreateProgress();

            _busy = true;
            // The combined result of the steps is what the caller receives.
            var result = await steps.Go(progress);
            _busy = false;
            return result;
        }

        public async Task<bool> TestEmailReport()
        {
            using var progress = _progressService.CreateProgress();
            return await _workerProcess.TestEmailReport(progress);
        }

        public async Task<bool> TestSourceConnection(SourceSettings source)
        {
            using var progress = _progressService.CreateProgress();
            return await _workerProcess.TestSourceConnection(source, progress);
        }

        public async Task<bool> TestTargetConnection()
        {
            using var progress = _progressService.CreateProgress();
            return await _workerProcess.TestTargetConnection(progress);
        }

        private async Task DoPhase(Worker.Common.ISyncProgress progress, ESyncProcessPhase phase, SourceSettings source = null)
        {
            // Exactly one step must match, or Single throws. LoadSource steps are matched by their
            // source, and every other phase has a single step in the list built by RebuildPhases.
            var step = Steps.Where(s => s.Phase == phase).Where(s => phase != ESyncProcessPhase.LoadSource || source == s.Source).Single();
            step.State = ESyncProcessState.Busy;
            // Publishing the Busy state before the worker call lets listeners show which step is
            // running.
            _eventAggregator.GetEvent<ProcessStepsChangedEvent>().Publish(new List<SyncProcessStep> { step });

            switch (phase)
            {
                case ESyncProcessPhase.LoadSource:
                    await _workerProcess.LoadSource(source, progress);
                    break;
                case ESyncProcessPhase.LoadSources:
                    await _workerProcess.LoadSources(progress);
                    break;
                case ESyncProcessPhase.LoadTarget:
                    await _workerProcess.LoadTarget(progress);
                    break;
                case ESyncProcessPhase.Compare:
                    await _workerProcess.Compare(progress);
                    break;
                case ESyncProcessPhase.UpdateTrialRun:
                    await _workerProcess.UpdateTrialRun(progress);
                    break;
                case ESyncProcessPhase.Update:
                    await _workerProcess.Update(progress);
                    break;
                case ESyncProcessPhase.Report:
                    await _workerProcess.Report(progress);
                    break;
                default:
                    break;
            }

            // Reports full completion so the step's share of the overall progress is filled even
            // if the worker stopped early.
            progress.Report(1); // signal end of process

            // A fatal error outranks cancellation: a step that both failed and was canceled ends
            // as Error.
            if (progress.HasFatalError)
                step.State = ESyncProcessState.Error;
            else if (progress.IsCanceled)
                step.State = ESyncProcessState.Skipped;
            else
                step.State = ESyncProcessState.Success;

            // The final state is published as a one-element list, in the same way as the Busy
            // state.
            _eventAggregator.GetEvent<ProcessStepsChangedEvent>().Publish(new List<SyncProcessStep> { step });
        }

        private void RebuildPhases()
        {
            // All earlier states are discarded and every step starts Pending. No event is
            // published here, so listeners read Steps again themselves.
            Steps.Clear();

            Steps.Add(new SyncProcessStep
            {
                Phase = ESyncProcessPhase.LoadTarget,
                Description = "Load the reference target data from Melvimex",
                State = ESyncProcessState.Pending
            });

            // One load step per source, in the order of the settings' source list. DoPhase and
            // InvalidatePhase find these steps by their Source reference.
            foreach (var source in _settings.Sources)
            {
                Steps.Add(new SyncProcessStep
                {
                    Phase = ESyncProcessPhase.LoadSource,
                    Description = $"Load {source.SettingsType} source data",
                    State = ESyncProcessState.Pending,
                    Source = source
                });
            }

            Steps.Add(new SyncProcessStep
            {
                Phase = ESyncProcessPhase.LoadSources,
                Description = $"Load and postprocess all source data",
                State = ESyncProcessState.Pending
            });

            Steps.Add(new SyncProcessStep
            {
                Phase = ESyncProcessPhase.Compare,
                Description = $"Compare Source and Target data and compute changes",
                State = ESyncProcessState.Pending
            });

            // Steps are listed with the trial run before the update and the report last, matching
            // the order in which _phaseMap runs them for Update.
            Steps.Add(new SyncProcessStep
            {
                Phase = ESyncProcessPhase.UpdateTrialRun,
                Description = $"Run a trial run to verify all selected changes",
                State = ESyncProcessState.Pending
            });

            Steps.Add(new SyncProcessStep
            {
                Phase = ESyncProcessPhase.Update,
                Description = $"Update target data in Melvimex with selected changes",
                State = ESyncProcessState.Pending
            });

            Steps.Add(new SyncProcessStep
            {
                Phase = ESyncProcessPhase.Report,
                Description = $"Report the changes",
                State = ESyncProcessState.Pending
            });
        }
    }
}
