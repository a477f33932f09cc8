/*
 * An ILDAPFilter that returns the input sequence unchanged, with no checks or copying.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    internal class LDAPFilterNone : SourceWorkerBase, ILDAPFilter
    {
        public LDAPFilterNone(SourceSettings source, SyncSettings settings, TypeRegistery factories)
            : base(source, settings, factories)
        {
        }

        public IEnumerable<ILDAPResource> Filter(IEnumerable<ILDAPResource> objects, ISyncProgress progress)
        {
            return objects;
        }
    }
}
