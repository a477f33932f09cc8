/*
 * Builds a SyncWorker during Initialize and hands it, with the progress service and event
 * aggregator, to a cached SyncProcessService for each settings key. A timer started at the end of
 * Initialize calls CheckVersion repeatedly and publishes a VersionCheckedEvent only when the
 * result changes. Initialize must run first, since Worker and the service fields stay null until
 * then.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.App.Services
{
    public class WorkerService : IWorkerService, IDisposable
    {
        /// <summary>
        /// Repeated requests for the same settings key get the same SyncProcessService instance
        /// back.
        /// </summary>
        private readonly Dictionary<SyncSettings, SyncProcessService> _services = new Dictionary<SyncSettings, SyncProcessService>();
        private IEventAggregator _eventAggregator;
        private VersionCheckResult _lastVersionCheckResult;
        private IProgressService _progressService;
        private ISyncSettingService _settingService;
        private Timer _versionCheckTimer;

        public VersionCheckResult VersionCheckResult => _lastVersionCheckResult;

        public SyncWorker Worker { get; private set; }

        public async void CheckVersion()
        {
            var result = await Worker.CheckVersion(_settingService.Current);

            // A null result, or one equal to the stored result, publishes nothing, so subscribers
            // hear only about changes.
            if (result != null && !result.Equals(_lastVersionCheckResult))
            {
                _lastVersionCheckResult = result;
                _eventAggregator.GetEvent<VersionCheckedEvent>().Publish(_lastVersionCheckResult);
            }
        }

        public void Dispose()
        {
            if (_versionCheckTimer != null)
            {
                _versionCheckTimer.Dispose();
                // Clearing the field makes a second Dispose call do nothing.
                _versionCheckTimer = null;
            }
        }

        public ISyncProcessService GetSyncProcessService(SyncSettings settings)
        {
            if (!_services.ContainsKey(settings))
            {
                _services[settings] = new SyncProcessService(settings, Worker, _progressService, _eventAggregator);
            }

            return _services[settings];
        }

        public void Initialize(ISyncLogger logger, ISyncAnalytics analytics, IProgressService progressService, IEventAggregator eventAggregator, ISyncSettingService settingService, IAppSettingsService appSettingsService)
        {
            Worker = new SyncWorker();
            Worker.Initialize(logger, analytics, appSettingsService.Settings);

            _eventAggregator = eventAggregator;
            _progressService = progressService;
            _settingService = settingService;

            // A zero due time runs the first check at once on a timer thread. It is created last
            // because CheckVersion reads Worker and the services assigned above.
            _versionCheckTimer = new Timer(OnTimer, null, TimeSpan.Zero, SyncGlobalConstants.CheckVersionTimer);
        }

        private void OnTimer(object state)
        {
            CheckVersion();
        }
    }
}
