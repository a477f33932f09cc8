/*
 * View model for profile details that adds a command to show the profile file in Explorer.
 */
using Prism.Commands;
using System.Diagnostics;
using System.IO;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
  internal class ProfileDetailsViewModel : SettingsViewModelBase
  {
    private DelegateCommand _openFolderCommand;

    public ProfileDetailsViewModel(ISyncSettingService settingService)
        : base(settingService)
    {
    }

    public DelegateCommand OpenFolderCommand
    {
      get { return _openFolderCommand ?? (_openFolderCommand = new DelegateCommand(OpenLocation)); }
    }

    private void OpenLocation()
    {
      // Does nothing when the profile has no file on disk. Otherwise Explorer opens with the file
      // selected, and the path is quoted so spaces in it survive.
      if (File.Exists(Settings.CurrentPath))
      {
        var path = "/select, \"" + Settings.CurrentPath + "\"";
        Process.Start("explorer.exe", path);
      }
    }
  }
}
