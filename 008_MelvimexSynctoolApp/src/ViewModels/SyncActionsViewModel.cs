/*
 * Shows the default user and group exception names as checkable items whose check state mirrors
 * membership in the profile's update exception lists. The constructor builds one item per default
 * name, wired to a callback. It then sets each item's Selected from the current lists. Any later
 * toggle adds the name to the matching list or removes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class SyncActionsViewModel : SettingsViewModelBase
    {
        public ObservableCollection<SelectableItem<string>> GroupExceptions { get; private set; } = new ObservableCollection<SelectableItem<string>>();
        public ObservableCollection<SelectableItem<string>> UserExceptions { get; private set; } = new ObservableCollection<SelectableItem<string>>();

        public SyncActionsViewModel(ISyncSettingService settingService) : base(settingService)
        {
            // Each item carries the callback that writes its state back to the profile settings.
            UserExceptions.AddRange(Worker.Settings.Current.UpdateSettings.GetDefaultUserExceptions().Select(i => new SelectableItem<string>(i, UserExceptionsSelected)));
            GroupExceptions.AddRange(Worker.Settings.Current.UpdateSettings.GetDefaultGroupExceptions().Select(i => new SelectableItem<string>(i, GroupExceptionsSelected)));

            // Setting Selected here already runs the callback, so checked names are added again to
            // a list that contains them, and unchecked names are removed.
            UserExceptions.ForEach(i => { i.Selected = Settings.UpdateSettings.UpdateUserExceptions.Contains(i.Item); });
            GroupExceptions.ForEach(i => { i.Selected = Settings.UpdateSettings.UpdateGroupExceptions.Contains(i.Item); });
        }

        /// <summary>
        /// Only names shown as items can be toggled; other entries in the list are never touched
        /// here.
        /// </summary>
        private void GroupExceptionsSelected(string item, bool selected)
        {
            if (!selected)
            {
                Settings.UpdateSettings.UpdateGroupExceptions.Remove(item);
            }
            else
            {
                Settings.UpdateSettings.UpdateGroupExceptions.Add(item);
            }
        }

        private void UserExceptionsSelected(string item, bool selected)
        {
            if (!selected)
            {
                Settings.UpdateSettings.UpdateUserExceptions.Remove(item);
            }
            else
            {
                Settings.UpdateSettings.UpdateUserExceptions.Add(item);
            }
        }
    }
}
