/*
 * Shows logger entries filtered by a chosen minimum level. Setting Level raises PropertyChanged,
 * and the view model listens to its own event to rebuild Logs. The level is held in a static
 * field, so every instance shares it and a new instance starts with the last chosen level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Loggers;

namespace Melvimex.Synctool.App.ViewModels
{
    class RecentLogsViewModel : SettingsViewModelBase
    {
        private readonly ILoggerService _loggerService;
        private static ESyncLogLevel _level = ESyncLogLevel.Debug;
        private List<LogItem> _logs = new List<LogItem>();

        public ESyncLogLevel Level
        {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        public List<LogItem> Logs
        {
            get => _logs;
            private set => SetProperty(ref _logs, value);
        }

        public RecentLogsViewModel(ILoggerService loggerService, ISyncSettingService settingService) :
            base(settingService)
        {
            _loggerService = loggerService;
            // Subscribing to its own PropertyChanged is what makes a change to Level trigger a
            // refresh.
            PropertyChanged += RecentLogsViewModel_PropertyChanged;
            UpdateLogs();
        }

        private void RecentLogsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Level))
            {
                UpdateLogs();
            }
        }


        /// <summary>
        /// Builds the list in a task started with Task.Factory.StartNew, so the constructor and the
        /// Level handler return before it is built. Items whose Level compares at or above the
        /// chosen level are kept and then listed in the reverse of GetLogs' order. With the default
        /// Debug, this keeps every entry at Debug or above.
        /// </summary>
        private void UpdateLogs()
        {
            Task.Factory.StartNew(() => Logs = _loggerService.GetLogs()
                                                             .Where(l => l.Level >= _level)
                                                             .Reverse()
                                                             .ToList());
        }
    }
}
