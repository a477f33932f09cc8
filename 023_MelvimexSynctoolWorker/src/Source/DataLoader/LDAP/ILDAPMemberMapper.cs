/*
 * Maps members across a list of LDAPObject and returns a list of the same element type.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    interface ILDAPMemberMapper
    {
        List<LDAPObject> MapMembers(List<LDAPObject> objects, ISyncProgress progress);
    }
}
