/*
 * Edits the target API connection in the profile settings. DefaultConnection resets the API URI to
 * the built-in default and notifies through the base class. TestConnection asks a process service
 * built for the current settings whether the target can be reached. Connection is three-state:
 * null while untested or while a test runs, then true or false.
 */
using System;
using Prism.Commands;
using Prism.Ioc;
using MahApps.Metro.Controls;
using Melvimex.Synctool.App.Controls.Messaging;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class TargetConnectionViewModel : SettingsViewModelBase
    {
        public TargetConnectionViewModel(ISyncSettingService settingService, IWorkerService workerService) : base(settingService)
        {
            _workerService = workerService;
        }

        private readonly IWorkerService _workerService;

        /// <summary>
        /// Null means no test result is known yet.
        /// </summary>
        private bool? _connection;

        public bool? Connection
        {
            get { return _connection; }
            set { SetProperty(ref _connection, value); }
        }

        private DelegateCommand _testConnectionCommand;
        public DelegateCommand TestConnectionCommand => _testConnectionCommand ?? (_testConnectionCommand = new DelegateCommand(TestConnection));

        private DelegateCommand _defaultConnectionCommand;
        public DelegateCommand DefaultConnectionCommand => _defaultConnectionCommand ?? (_defaultConnectionCommand = new DelegateCommand(DefaultConnection));


        private void DefaultConnection()
        {
            // Overwrites any API URI the user entered with the built-in default.
            Settings.ApiSettings.ApiURI = Worker.Settings.Current.ApiSettings.DefaultMelvimexApiUrl;
            RaiseSettingsUpdate();
        }

        /// <summary>
        /// Async void because it is a command handler; the result is set only after the await
        /// resumes.
        /// </summary>
        private async void TestConnection()
        {
            // Clears the previous result so the view does not show a stale answer while the test
            // runs.
            Connection = default;

            // The service is built for the current Settings object, so the URI being tested is the
            // one in the settings now.
            var workerService = _workerService.GetSyncProcessService(Settings);
            
            var result = await workerService.TestTargetConnection();
            Connection = result;
        }
    }
}
