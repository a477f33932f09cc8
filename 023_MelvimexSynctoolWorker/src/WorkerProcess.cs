/*
 * Holds the state of one sync run and drives it stage by stage. Per-source data is loaded, cached
 * and merged into Source, and Target is loaded. Compare then fills Changes from both, and Update
 * or UpdateTrialRun applies them before Report sends the results. Each stage runs through
 * FactorySteps, which takes its services from the shared registry, and stages mostly read
 * properties that earlier stages set, so RunAll calls them in that order. Invalidate methods
 * cascade downward: clearing a source or the target also drops Changes, the logs and the results.
 * LogProgress wraps the caller's progress so status and error messages collect in two lists that
 * Report consumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Comparer;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Filters;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Reporting;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source;
using Melvimex.Synctool.Worker.Source.DataLoader;
using Melvimex.Synctool.Worker.Target;
using Melvimex.Synctool.Worker.Target.DataLoader;
using Melvimex.Synctool.Worker.Target.Updater;

namespace Melvimex.Synctool.Worker
{
    public class WorkerProcess
    {
        private readonly TypeRegistery _factories;
        private readonly SyncSettings _settings;

        /// <summary>
        /// Filled through the ProgressLeach wrapper; emptied after each Report and by
        /// InvalidateChanges.
        /// </summary>
        private readonly List<ProgressErrorLogData> _errorLog = new List<ProgressErrorLogData>();
        private readonly List<ProgressLogData> _statusLog = new List<ProgressLogData>();

        /// <summary>
        /// Cache of loaded, filtered data per source; a key present here makes LoadSource skip that
        /// source.
        /// </summary>
        public Dictionary<SourceSettings, SourceResources> Sources { get; private set; } =
            new Dictionary<SourceSettings, SourceResources>();

        public ResourceChanges Changes { get; private set; }
        public SourceResources Source { get; private set; }
        public TargetResources Target { get; private set; }

        public UpdateResults TrialResults { get; private set; }
        public UpdateResults UpdateResults { get; private set; }

        internal WorkerProcess(TypeRegistery factories, SyncSettings settings)
        {
            _factories = factories;
            _settings = settings;
        }

        public async Task Compare(ISyncProgress progress)
        {
            // Uses Source and Target as they stand, so both should be loaded first; the comparer's
            // result replaces Changes.
            await FactorySteps.Go<IResourceComparer>(_factories, _settings,
                (c, p) => Changes = c.Compare(Source, Target, p),
                LogProgress(progress));
        }

        public byte[] CreateExampleSourceFile(SourceSettings source, ISyncProgress progress, ESourceExampleType fileType)
        {
            var instance = _factories.Create<ISourceExample>(source, _settings);
            var file = instance?.CreateExampleFile(progress, fileType);
            return file;
        }

        public void InvalidateChanges()
        {
            Changes = null;
            _errorLog.Clear();
            _statusLog.Clear();
            InvalidateResults();
        }

        public void InvalidateResults()
        {
            TrialResults = new UpdateResults();
            UpdateResults = new UpdateResults();
        }

        public void InvalidateSource(SourceSettings source)
        {
            // Only this source's cache entry goes, but the merged Source is dropped whole because
            // it was built from every source.
            Sources.Remove(source);
            Source = null;
            InvalidateChanges();
        }

        public void InvalidateSources()
        {
            Sources.Clear();
            Source = null;
            InvalidateChanges();
        }

        public void InvalidateTarget()
        {
            Target = null;
            InvalidateChanges();
        }

        public async Task LoadSource(SourceSettings source, ISyncProgress progress)
        {
            // Already-loaded sources are reused; call InvalidateSource first to force a reload.
            if (Sources.ContainsKey(source))
                return;

            var data = new SourceResources();

            var success = await FactorySteps.Create(_factories, _settings)
                .AddStep<ISourceDataLoader>(1.0, source, async (l, p) => data = await l.Load(p))
                .AddStep<IFilterSet>(0.1, (f, p) => data = f.Apply(data, p))
                .AddStep<ISourceDataSanitizer>(0.1, (s, p) => s.SanitizePartial(data, source, p))
                .Go(LogProgress(progress));

            // Caching only on success lets a failed source be loaded again on the next call.
            if (success)
                Sources[source] = data;
        }

        public async Task LoadSources(ISyncProgress progress)
        {
            progress = LogProgress(progress);

            if (!_settings.Sources.Any())
            {
                // This method does not return after the error; it still checks Source and may go
                // on to build steps.
                progress.ReportError("No sources defined", true, EEventId.WorkerNoSourcesError);
            }

            if (Source != null)
                return;

            var steps = FactorySteps.Create(_factories, _settings);
            var data = new SourceResources();

            foreach (var source in _settings.Sources)
            {
                // Each foreach iteration has its own source variable, so every queued step loads
                // and merges its own entry; the merge reads the cache entry that the load before
                // it filled.
                steps.AddStep(1.0, p => LoadSource(source, p));
                steps.AddStep<ISourceDataMerger>(0.1, source, (m, p) => data = m.Merge(data, Sources[source], p));
            }

            // Filtering and full sanitizing run once more over the merged data from all sources.
            steps.AddStep<IFilterSet>(0.2, (f, p) => data = f.Apply(data, p));
            steps.AddStep<ISourceDataSanitizer>(0.2, (f, p) => f.SanitizeFull(data, p));

            var success = await steps.Go(progress);
            if (success)
                Source = data;
        }

        public async Task LoadTarget(ISyncProgress progress)
        {
            if (Target != null)
                return;

            var data = new TargetResources();

            // The version check goes first with true, the opposite flag from
            // SyncWorker.CheckVersion.
            var success = await FactorySteps.Create(_factories, _settings)
                .AddStep<IVersionChecker>(0.01, (c, p) => c.Check(p, true))
                .AddStep<ITargetDataLoader>(1.0, async (l, p) => data = await l.Load(p))
                .AddStep<IFilterSet>(0.1, (f, p) => data = f.Apply(data, p))
                .Go(LogProgress(progress));

            if (success)
                Target = data;
        }

        public async Task Report(ISyncProgress progress)
        {
            // The caller's progress is passed unwrapped, so messages from reporting are not added
            // to the logs being reported, which are cleared afterwards.
            await FactorySteps.Go<IReporter>(_factories, _settings,
                (r, p) => r.Report(UpdateResults, _statusLog, _errorLog, p),
                progress);

            _errorLog.Clear();
            _statusLog.Clear();
        }

        public async Task RunAll(ISyncProgress progress)
        {
            // LoadSources is weighted by the source count, so with three sources it counts 3
            // against 1.0 for the target load. Stages already loaded return early, so a second
            // RunAll reuses Source and Target.
            await FactorySteps.Create(_factories, _settings)
                .AddStep(_settings.Sources.Count, LoadSources)
                .AddStep(1.0, LoadTarget)
                .AddStep(0.5, Compare)
                .AddStep(1.0, Update)
                .AddStep(0.1, Report, true)
                .Go(LogProgress(progress));
        }

        public async Task<bool> TestEmailReport(ISyncProgress progress)
        {
            return await FactorySteps.Go<IEmailReporting>(_factories, _settings, (t, p) => t.SendTestMail(p),
                progress);
        }

        public async Task<bool> TestSourceConnection(SourceSettings source, ISyncProgress progress)
        {
            return await FactorySteps.Go<ISourceDataLoader>(_factories, _settings, source, (l, p) => l.TestConnection(p), progress);
        }

        public async Task<bool> TestTargetConnection(ISyncProgress progress)
        {
            return await FactorySteps.Go<ITargetDataLoader>(_factories, _settings, (l, p) => l.TestConnection(p), progress);
        }

        public async Task Update(ISyncProgress progress)
        {
            // Safety check, changes check, the update itself, a second safety check against the
            // results, then storing the mapping; analytics are logged only when the step chain
            // reports success.
            var success = await FactorySteps.Create(_factories, _settings)
                .AddStep<ISafetyChecker>(0.1, (c, p) => c.Check(Changes, p, true))
                .AddStep<IChangesChecker>(0.1, (c, p) => c.Check(Changes, p))
                .AddStep<IUpdater, ITargetUpdater>(1.0, async (c, u, p) => UpdateResults = await c.Update(Changes, u, p))
                .AddStep<ISafetyChecker>(0.1, (c, p) => c.DoubleCheck(UpdateResults, Changes, p, false))
                .AddStep<IResourceMapper>(0.1, (c, p) => c.Store(Changes, p))
                .Go(LogProgress(progress));

            if (success)
            {
                _factories.GetObject<ISyncAnalytics>()
                    ?.LogSync(_settings, UpdateResults.TotalSuccess, UpdateResults.TotalFailed, GetAllDomains());
            }
        }

        public async Task UpdateTrialRun(ISyncProgress progress)
        {
            // Unlike Update, the safety check gets false, SetChanges has zero weight, results go
            // to TrialResults, and no mapping is stored or analytics logged.
            await FactorySteps.Create(_factories, _settings)
                .AddStep<ISafetyChecker>(0.1, (c, p) => c.Check(Changes, p, false))
                .AddStep<IChangesChecker>(0.1, (c, p) => c.Check(Changes, p))
                .AddStep<ITargetUpdaterTrialRun>(0, (c, p) => c.SetChanges(Changes))
                .AddStep<IUpdater, ITargetUpdaterTrialRun>(1.0, async (c, t, p) => TrialResults = await c.Update(Changes, t, p))
                .Go(LogProgress(progress));
        }

        private List<string> GetAllDomains()
        {
            var domains = Source.Users
                .Cast<Resource>()
                .Concat(Source.Groups)
                .Concat(Target.Users)
                .Concat(Target.Groups)
                .SelectMany(u => u.Aliases.Append(u.PrimaryEmailAddress))
                .Select(e => e.Domain)
                .Distinct()
                .ToList();

            return domains;
        }

        private ISyncProgress LogProgress(ISyncProgress progress)
        {
            // A progress object that is already a ProgressLeach is not wrapped again, so its
            // messages are not recorded twice in the logs.
            return progress as ProgressLeach ?? new Reporting.ProgressLeach(progress, _statusLog, _errorLog);
        }
    }
}
