/*
 * Source settings screen that adds nothing to its base class beyond passing the setting service to
 * it.
 */
using System.Windows;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class RandomSettingsViewModel : SourceViewModelBase
    {
        public RandomSettingsViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }
    }
}
