/*
 * Backs the LDAP users page. It reloads the server field names whenever a source is set. A command
 * fills the source's user and group LDAP variable mappings with fixed Active Directory attribute
 * names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class LDAPUsersViewModel : SourceViewModelBase
    {
        private DelegateCommand _adDefaultsCommand;

        public DelegateCommand AdDefaultsCommand =>
            _adDefaultsCommand ?? (_adDefaultsCommand = new DelegateCommand(AdDefaults));

        public ObservableCollection<string> FieldOptions { get; private set; } = new ObservableCollection<string>();

        public LDAPUsersViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }

        protected override void OnSourceSet(SourceSettings source)
        {
            FieldOptions.Clear();
            // When the source holds no server variable list, an empty list is used, so the field
            // dropdown is simply empty.
            FieldOptions.AddRange(Source.LdapSyncVariables.ServerVariablesList ?? new List<string>());
        }

        /// <summary>
        /// Overwrites each mapping listed below, including values the user typed, and also turns
        /// GroupInGroups on.
        /// </summary>
        private void AdDefaults()
        {
            Source.LdapSyncVariables.AliasLdapVariable = "proxyAddresses(smtp)";
            Source.LdapSyncVariables.DelegateLdapVariable = "msExchDelegateListLink";
            Source.LdapSyncVariables.EmailAddressLdapVariable = "proxyAddresses(SMTP)";
            Source.LdapSyncVariables.InternalIdLdapVariable = "objectGUID";
            Source.LdapSyncVariables.IsActiveLdapVariable = "userAccountControl";
            Source.LdapSyncVariables.MobilePhoneLdapVariable = "mobile";
            Source.LdapSyncVariables.NameLdapVariable = "name";
            Source.LdapSyncVariables.MelvimexAccountKeyLdapVariable = "objectGUID";
            Source.LdapSyncVariables.GroupAliasLdapVariable = "proxyAddresses";
            Source.LdapSyncVariables.GroupEmailAddressLdapVariable = "proxyAddresses(SMTP)";
            Source.LdapSyncVariables.GroupInGroups = true;
            Source.LdapSyncVariables.GroupInternalIdLdapVariable = "objectGUID";
            Source.LdapSyncVariables.GroupIsActiveLdapVariable = "userAccountControl";
            Source.LdapSyncVariables.GroupNameLdapVariable = "name";
            Source.LdapSyncVariables.MemberOfLdapVariable = "memberOf";
            Source.LdapSyncVariables.MembersLdapVariable = "members";

            // Assigning null and then the same object again makes two real changes to Source.
            // Bindings and handlers tied to Source then see it as replaced and reread the new
            // mappings.
            var source = Source;
            Source = null;
            Source = source;
        }
    }
}
