/*
 * Filters LDAP resources, taking and returning sequences of ILDAPResource, with progress
 * reporting.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    interface ILDAPFilter
    {
        IEnumerable<ILDAPResource> Filter(IEnumerable<ILDAPResource> objects, ISyncProgress progress);
    }
}
