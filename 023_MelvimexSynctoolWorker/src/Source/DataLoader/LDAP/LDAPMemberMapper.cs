/*
 * Fills in group membership for LDAP entries before they are mapped. It combines direct member
 * values, reverse member-of links and, optionally, members of nested groups. It reuses an
 * ILDAPDataMapper only for its attribute reading. That includes trimming and semicolon splitting,
 * which therefore also apply to member fields.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    internal class LDAPMemberMapper : SourceWorkerBase, ILDAPMemberMapper
    {
        /// <summary>
        /// Per instance, so each mapper keeps the GroupInGroups value of its own source.
        /// </summary>
        private bool _recursive = true;
        private readonly List<string> _memberOfFields;
        private readonly List<string> _memberTreeFields;
        private readonly List<string> _memberUserFields;
        private ILDAPDataMapper _mapper;

        public LDAPMemberMapper(SourceSettings source, SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories)
        {
            _memberOfFields = new List<string>();
            _memberTreeFields = new List<string>();
            _memberUserFields = new List<string>();
            _mapper = factories.Create<ILDAPDataMapper>(source, settings);
            // Nesting is always read from the "member" attribute, whatever member fields are
            // configured.
            _memberTreeFields = new List<string> { "member" };

            // Null settings give an empty list, and "a;;b" gives "a" and "b".
            var memberOfFields = source.LdapSyncVariables.MemberOfLdapVariable?.Split(new[] { ';' })?.Where(s =>
                    !string.IsNullOrWhiteSpace(s))?
                .ToList() ?? new List<string>();
            var memberUserFields = source.LdapSyncVariables.MembersLdapVariable?.Split(new[] { ';' })?.Where(s =>
                    !string.IsNullOrWhiteSpace(s))?
                .ToList() ?? new List<string>();

            _memberOfFields = memberOfFields;
            _memberUserFields = memberUserFields;
            _recursive = source.LdapSyncVariables.GroupInGroups;
        }

        /// <summary>
        /// Fills each object's user members: the values of its members fields, plus the objects
        /// that name it in their member-of fields, plus (when recursive) those of nested groups.
        /// </summary>
        public List<LDAPObject> MapMembers(List<LDAPObject> objects, ISyncProgress progress)
        {
            // When several entries share a DN, only the first is kept for lookups.
            var byDn = objects.Where(o => o.Dn != null).GroupBy(o => o.Dn).ToDictionary(g => g.Key, g => g.First());
            foreach (var current in objects)
            {
                // Replaces any earlier list, so the member-of pass below must come after this one
                // or its additions would be lost.
                current.UserMembers = _mapper.GetAttributes(_memberUserFields, current);
            }
            foreach (var current in objects)
            {
                foreach (var groupDn in _mapper.GetAttributes(_memberOfFields, current))
                {
                    // A member-of value that names no loaded entry is ignored.
                    byDn.Get(groupDn)?.UserMembers.Add(current.Dn);
                }
            }
            foreach (var current in objects)
            {
                FindTreeMembers(current, byDn, new HashSet<string>());
            }
            if (_recursive)
            {
                foreach (var current in objects)
                {
                    // Adds the user members of every nested group found by FindTreeMembers,
                    // without duplicates.
                    current.UserMembers = current.UserMembers
                        .Concat(current.TreeMembers.SelectMany(m => byDn.Get(m)?.UserMembers ?? new List<string>()))
                        .Distinct().ToList();
                }
            }
            progress.Report(1);
            return objects;
        }

        /// <summary>
        /// The done set stops cycles: a DN reached again returns its current TreeMembers and is not
        /// expanded further. If A has member B and B has member C, A gets [C, B], with children
        /// listed before the member itself. A member DN with no loaded entry gives an empty list
        /// but is still appended.
        /// </summary>
        private List<string> FindTreeMembers(LDAPObject current, Dictionary<string, LDAPObject> others,
            HashSet<string> done)
        {
            if (current == null)
            {
                return new List<string>();
            }

            if (done.Add(current.Dn))
            {
                current.TreeMembers = _mapper.GetAttributes(_memberTreeFields, current).SelectMany<string, string>(m =>
                    _recursive
                        ? FindTreeMembers(others.Get(m), others, done).Append(m)
                        : new List<string> { m }).Distinct().ToList();
            }

            return current.TreeMembers;
        }
    }
}
