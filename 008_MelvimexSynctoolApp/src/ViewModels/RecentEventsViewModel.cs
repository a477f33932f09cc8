/*
 * Shows the progress log entries held by the progress service. The list is taken once at
 * construction, replacing the empty initializer list.
 */
using System.Collections.Generic;
using Prism.Commands;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.App.ViewModels
{
    class RecentEventsViewModel : SettingsViewModelBase
    {
        public List<ProgressLogData> Logs { get; set; } = new List<ProgressLogData>();

        public RecentEventsViewModel(ISyncSettingService settingService, IProgressService progressService) : base(settingService)
        {
            Logs = progressService.Logs;
        }
    }
}
