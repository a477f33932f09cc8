/*
 * Turns LDAPObject sequences into LDAPGroup and LDAPUser lists, and picks string attribute values
 * from one object for the requested names.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    interface ILDAPDataMapper
    {
        List<string> GetAttributes(List<string> attributes, LDAPObject ldapObject);
        List<LDAPGroup> MapGroups(IEnumerable<LDAPObject> objects, ISyncProgress progress);
        List<LDAPUser> MapUsers(IEnumerable<LDAPObject> objects, ISyncProgress progress);
    }
}
