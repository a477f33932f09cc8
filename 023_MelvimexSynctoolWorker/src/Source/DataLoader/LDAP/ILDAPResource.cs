/*
 * Links a mapped LDAP resource back to the LDAPObject it was built from.
 */
namespace Melvimex.Synctool.Worker.Source.DataLoader.LDAP
{
    interface ILDAPResource
    {
        LDAPObject OriginalObject { get; set; }
    }
}
