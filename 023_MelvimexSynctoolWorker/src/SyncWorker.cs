/*
 * Serves as the entry point callers use before any sync run. Initialize builds one TypeRegistery
 * holding every factory plus the logger, analytics and application settings, and each later method
 * asks that registry for a fresh service per call. Settings loading, saving, encryption and
 * version checks go through ISyncSettingsLoader or IVersionChecker, most with a new SyncProgress
 * bound to the stored logger and analytics. Initialize must run first; until it does _factories is
 * null, and the methods that call Create on it fail with a NullReferenceException. CreateProcess
 * hands the same registry to a WorkerProcess, which carries out the actual sync.
 */
using System;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Comparer;
using Melvimex.Synctool.Worker.Filters;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Reporting;
using Melvimex.Synctool.Worker.Settings;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source.DataLoader;
using Melvimex.Synctool.Worker.Source.DataLoader.Exchange;
using Melvimex.Synctool.Worker.Source.DataLoader.LDAP;
using Melvimex.Synctool.Worker.Target;
using Melvimex.Synctool.Worker.Target.DataLoader;
using Melvimex.Synctool.Worker.Target.Updater;

namespace Melvimex.Synctool.Worker
{
    public class SyncWorker
    {
        /// <summary>
        /// All three fields are assigned only by Initialize and are shared by every call
        /// afterwards.
        /// </summary>
        private ISyncAnalytics _analytics;
        private TypeRegistery _factories;
        private ISyncLogger _logger;

        /// <summary>
        /// Checks if a new version is available. Returns a VersionCheckResult object indicating if version check is successful or not
        /// </summary>
        /// <param name="settings">nullable Sync settings</param>
        /// <returns></returns>
        public async Task<VersionCheckResult> CheckVersion(SyncSettings settings = null)
        {
            var progress = new SyncProgress(_logger, _analytics);

            var checker = _factories.Create<IVersionChecker>(settings);
            // Passes false as the second argument, while WorkerProcess.LoadTarget passes true to
            // the same Check.
            return await checker.Check(progress, false);
        }

        public SyncSettings CreateNewSettings(string path)
        {
            var loader = _factories.Create<ISyncSettingsLoader>();
            var settings = loader.CreateNewSettings(path);
            return settings;
        }

        public WorkerProcess CreateProcess(SyncSettings settings)
        {
            // Each process shares this registry but keeps its own loaded data, changes and logs.
            return new WorkerProcess(_factories, settings);
        }

        public bool DecryptSettings(SyncSettings settings, string password)
        {
            var progress = new SyncProgress(_logger, _analytics);

            var loader = _factories.Create<ISyncSettingsLoader>();
            var success = loader.DecryptSettings(settings, password, progress);
            return success;
        }

        public void Initialize(ISyncLogger logger, ISyncAnalytics analytics,
            ApplicationSettings applicationSettings)
        {
            _logger = logger;
            _analytics = analytics;

            // Objects registered here are the ones WorkerProcess.Update later fetches with
            // GetObject<ISyncAnalytics>.
            _factories = new TypeRegistery()
                .RegisterFactory(new ComparerFactory())
                .RegisterFactory(new ExchangeFactories())
                .RegisterFactory(new FilterSetFactory())
                .RegisterFactory(new LDAPFactories())
                .RegisterFactory(new ReportingFactory())
                .RegisterFactory(new SettingsFactory())
                .RegisterFactory(new SourceDataLoaderFactory())
                .RegisterFactory(new TargetDataLoaderFactory())
                .RegisterFactory(new TargetUpdaterFactory())
                .RegisterFactory(new Target.Version.VersionCheckerFactory())
                .RegisterObject(applicationSettings)
                .RegisterObject(_logger)
                .RegisterObject(_analytics);

            // The logger and analytics fields are already set when this throws, but the registry
            // is left in its failed state.
            var success = _factories.Initialize();
            if (!success)
                throw new Exception("Initialization failed.");
        }

        public SyncSettings LoadSettings(string path)
        {
            var progress = new SyncProgress(_logger, _analytics);

            var loader = _factories.Create<ISyncSettingsLoader>();
            var settings = loader.LoadFromFile(path, progress);
            return settings;
        }

        /// <summary>
        /// Unlike the other settings calls, no progress object is created, so nothing here reports
        /// through the logger.
        /// </summary>
        public void RemoveSettingsEncryption(SyncSettings settings)
        {
            var loader = _factories.Create<ISyncSettingsLoader>();
            loader.ResetPassword(settings);
        }

        public void SaveSettings(SyncSettings settings, string path, bool asTemplate = false)
        {
            var progress = new SyncProgress(_logger, _analytics);

            var loader = _factories.Create<ISyncSettingsLoader>();
            // The flag alone picks SaveAsTemplate over Save; both get the same path and progress.
            if (asTemplate)
                loader.SaveAsTemplate(settings, path, progress);
            else
                loader.Save(settings, path, progress);
        }
    }
}
