/*
 * Binds the target filter view to the profile settings; it adds nothing to SettingsViewModelBase.
 */
using Prism.Ioc;
using Melvimex.Synctool.App.Controls.Messaging;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class TargetFilterViewModel : SettingsViewModelBase
    {
        public TargetFilterViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }
    }
}
