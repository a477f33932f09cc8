/*
 * Supplies the LDAP filter page with the server's field names and reloads them each time a source
 * is assigned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class LDAPFilterViewModel : SourceViewModelBase
    {
        public ObservableCollection<string> FieldOptions { get; private set; } = new ObservableCollection<string>();

        public LDAPFilterViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }

        protected override void OnSourceSet(SourceSettings source)
        {
            FieldOptions.Clear();
            // When the source holds no server variable list, an empty list is used, so the
            // dropdown is simply empty.
            FieldOptions.AddRange(Source.LdapSyncVariables.ServerVariablesList ?? new List<string>());
        }
    }
}
