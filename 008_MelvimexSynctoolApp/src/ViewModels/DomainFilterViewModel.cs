/*
 * Settings screen for domain filtering that adds nothing to its base class beyond passing the
 * setting service through.
 */
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class DomainFilterViewModel : SettingsViewModelBase
    {
        public DomainFilterViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }
    }
}
