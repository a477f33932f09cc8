/*
 * Source settings screen for Exchange users. Whenever a source is set, it rebuilds a sorted
 * checklist of mailbox types and the list of server field names from that source. Checking an item
 * adds it to Source.ExchangeSettings.UserBoxTypesToSync, and clearing it removes it.
 * DefaultsCommand fills the user field mappings with one of two presets chosen by IsExchangeO365.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ExchangeUsersViewModel : SourceViewModelBase
    {
        private DelegateCommand _defaultsCommand;

        public DelegateCommand DefaultsCommand => _defaultsCommand ?? (_defaultsCommand = new DelegateCommand(SetDefaults));

        public ObservableCollection<string> FieldOptions { get; private set; } = new ObservableCollection<string>();

        public ObservableCollection<SelectableItem<string>> UserBoxTypesToSync { get; private set; } = new ObservableCollection<SelectableItem<string>>();

        public ExchangeUsersViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }

        protected override void OnSourceSet(SourceSettings source)
        {
            UserBoxTypesToSync.Clear();
            // The offered types come from the default set returned for the argument false, sorted
            // as strings; each item is given the callback before its state is read from the
            // source.
            UserBoxTypesToSync.AddRange(ExchangeSettings.GetDefaultBoxesToSync(false).OrderBy(b => b).Select(i =>
                new SelectableItem<string>(i, BoxTypesToSyncSelected)));
            UserBoxTypesToSync.ForEach(i => i.Selected = Source.ExchangeSettings.UserBoxTypesToSync.Contains(i.Item));
            FieldOptions.Clear();
            // A null server variable list leaves the options empty instead of failing.
            FieldOptions.AddRange(Source.ExchangeSyncVariables.ServerVariablesList ?? new List<string>());
        }

        private void BoxTypesToSyncSelected(string item, bool selected)
        {
            if(!selected)
            {
                Source.ExchangeSettings.UserBoxTypesToSync.Remove(item);
            }
            else
            {
                Source.ExchangeSettings.UserBoxTypesToSync.Add(item);
            }
        }

        private void SetDefaults()
        {
            // The two presets differ in the account key field (ExternalDirectoryObjectId versus
            // Guid), the mobile phone field (empty versus Mobile) and the Base64 flag for the key
            // (false versus true); the id, name and email fields are the same in both.
            if(Source.ExchangeSettings.IsExchangeO365)
            {
                Source.ExchangeSyncVariables.UserInternalIdVariable = "Guid";
                Source.ExchangeSyncVariables.UserNameVariable = "DisplayName";
                Source.ExchangeSyncVariables.UserEmailAddressVariable = "PrimarySmtpAddress";
                Source.ExchangeSyncVariables.UserMelvimexAccountKeyVariable = "ExternalDirectoryObjectId";
                Source.ExchangeSyncVariables.UserMobilePhoneVariable = "";
                Source.ExchangeSyncVariables.UserMelvimexAccountKeyAsBase64 = false;
            }
            else
            {
                Source.ExchangeSyncVariables.UserInternalIdVariable = "Guid";
                Source.ExchangeSyncVariables.UserNameVariable = "DisplayName";
                Source.ExchangeSyncVariables.UserEmailAddressVariable = "PrimarySmtpAddress";
                Source.ExchangeSyncVariables.UserMelvimexAccountKeyVariable = "Guid";
                Source.ExchangeSyncVariables.UserMobilePhoneVariable = "Mobile";
                Source.ExchangeSyncVariables.UserMelvimexAccountKeyAsBase64 = true;
            }

            // The values are set inside Source, so Source is announced as changed to refresh the
            // bound fields.
            RaisePropertyChanged(nameof(Source));
        }
    }
}
