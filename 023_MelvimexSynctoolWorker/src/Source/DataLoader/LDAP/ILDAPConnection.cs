/*
 * Tests the LDAP connection with a bool result and fetches a list of LDAPObject.
 */
using System.Collections.Generic;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    interface ILDAPConnection
    {
        bool CheckConnection(ISyncProgress progress);
        List<LDAPObject> GetObjects(ISyncProgress progress);
    }
}
