/*
 * Backs the LDAP groups page. When a source is set, it fills a field-name list and two checklists
 * built from the same server variable names. The ticks of each checklist are stored in the source
 * as one semicolon-separated string. Each checkbox change rewrites that string.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class LDAPGroupsViewModel : SourceViewModelBase
    {
        public ObservableCollection<string> FieldOptions { get; private set; } = new ObservableCollection<string>();

        public ObservableCollection<SelectableItem<string>> MemberOf { get; private set; } =
            new ObservableCollection<SelectableItem<string>>();

        public ObservableCollection<SelectableItem<string>> Members { get; private set; } =
            new ObservableCollection<SelectableItem<string>>();

        public LDAPGroupsViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }

        protected override void OnSourceSet(SourceSettings source)
        {
            FieldOptions.Clear();
            FieldOptions.AddRange(Source.LdapSyncVariables.ServerVariablesList ?? new List<string>());

            MemberOf.Clear();
            // Every server variable becomes a candidate; the item gets the callback that rewrites
            // the stored string when its tick changes.
            MemberOf.AddRange((Source.LdapSyncVariables.ServerVariablesList ?? new List<string>())
                .Select(i => new SelectableItem<string>(i, MemberOfSelected)));
            // Splitting on ';' and comparing exactly means matching is case-sensitive; a stored
            // name that differs only in case leaves its box unticked.
            MemberOf.ForEach(i =>
                i.Selected = Source.LdapSyncVariables.MemberOfLdapVariable.Split(';').Contains(i.Item));

            Members.Clear();
            // Built the same way as MemberOf, but tied to the members string and its own callback.
            Members.AddRange((Source.LdapSyncVariables.ServerVariablesList ?? new List<string>())
                .Select(i => new SelectableItem<string>(i, MembersSelected)));
            Members.ForEach(i =>
                i.Selected = Source.LdapSyncVariables.MembersLdapVariable.Split(';').Contains(i.Item));
        }

        private void MemberOfSelected(string item, bool selected)
        {
            // Ticking appends the item, then drops duplicates and sorts; e.g. stored "b;a" plus a
            // tick on "c" becomes "a;b;c". Unticking removes entries equal to the item, so
            // unticking "b" then leaves "a;c".
            Source.LdapSyncVariables.MemberOfLdapVariable = selected
                ? string.Join(";", Source.LdapSyncVariables.MemberOfLdapVariable.Split(';')
                    .Append(item).WhereNotEmpty().Distinct().OrderBy(i => i))
                : string.Join(";", Source.LdapSyncVariables.MemberOfLdapVariable.Split(';')
                    .WhereNot(i => i == item).WhereNotEmpty().Distinct().OrderBy(i => i));
        }

        /// <summary>
        /// Same rewrite as MemberOfSelected, applied to the members string instead.
        /// </summary>
        private void MembersSelected(string item, bool selected)
        {
            Source.LdapSyncVariables.MembersLdapVariable = selected
                ? string.Join(";", Source.LdapSyncVariables.MembersLdapVariable.Split(';')
                    .Append(item).WhereNotEmpty().Distinct().OrderBy(i => i))
                : string.Join(";", Source.LdapSyncVariables.MembersLdapVariable.Split(';')
                    .WhereNot(i => i == item).WhereNotEmpty().Distinct().OrderBy(i => i));
        }
    }
}
