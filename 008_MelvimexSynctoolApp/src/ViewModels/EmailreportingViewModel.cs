/*
 * Settings screen for email reporting whose one added action sends a test report through a sync
 * process service, created for the current Settings when the view model is built.
 */
using Prism.Commands;
using System;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class EmailreportingViewModel : SettingsViewModelBase
    {
        #region Private Fields
        private ISyncProcessService _processService;
        private DelegateCommand _sendTestMailCommand;
        #endregion Private Fields

        #region Public Constructors
        public EmailreportingViewModel(ISyncSettingService settingService, IWorkerService worker) : base(settingService)
        {
            _processService = worker.GetSyncProcessService(Settings);
        }
        #endregion Public Constructors

        #region Public Properties

        public DelegateCommand SendTestMailCommand => _sendTestMailCommand ?? (_sendTestMailCommand = new DelegateCommand(SendTestMail));
        #endregion Public Properties
        #region Private Methods
        /// <summary>
        /// The test mail is awaited here, but the command returns at the first await, so the view
        /// is not blocked while it is sent.
        /// </summary>
        private async void SendTestMail()
        {
            await _processService.TestEmailReport();
        }
        #endregion Private Methods
    }
}
