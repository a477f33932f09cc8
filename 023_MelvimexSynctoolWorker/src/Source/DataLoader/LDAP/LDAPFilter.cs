/*
 * Keeps or drops LDAP resources depending on whether any value taken from their source entry
 * matches the configured filter text. The values are the entry's DN when no filter attribute is
 * set, and otherwise that attribute's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Utils;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    internal class LDAPFilter : SourceWorkerBase, ILDAPFilter
    {
        private readonly string _compareText;
        private readonly Func<LDAPObject, List<string>> _extractor;
        private readonly bool _positiveFilter;

        public LDAPFilter(SourceSettings source, SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories)
        {
            if (string.IsNullOrWhiteSpace(source.LdapSyncVariables.FilterVariable))
            {
                _extractor = u => new List<string> { u.Dn };
            }
            else
            {
                // A missing attribute gives an empty list, which never matches.
                _extractor = u => u.Attributes.Get(source.LdapSyncVariables.FilterVariable) ?? new List<string>();
            }

            _compareText = source.LdapSyncVariables.FilterText;
            _positiveFilter = source.LdapSyncVariables.AsPositiveFilter;
        }

        public IEnumerable<ILDAPResource> Filter(IEnumerable<ILDAPResource> objects, ISyncProgress progress)
        {
            return objects.Where(r => Check(r.OriginalObject));
        }

        private bool Check(LDAPObject user)
        {
            // In positive mode, matching entries are kept; otherwise matching entries are dropped
            // and all others kept.
            return _extractor(user).Any(a => FilterUtils.MatchesCriteria(a, _compareText)) ? _positiveFilter : !_positiveFilter;
        }
    }
}
