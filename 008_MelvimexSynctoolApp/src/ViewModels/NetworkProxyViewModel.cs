/*
 * Settings view model for network proxy options, adding nothing to the shared settings base.
 */
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
  internal class NetworkProxyViewModel : SettingsViewModelBase
  {
    public NetworkProxyViewModel(ISyncSettingService settingService)
        : base(settingService)
    {
    }
  }
}
