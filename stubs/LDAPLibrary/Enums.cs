// Stand-in for LDAPLibrary (an LDAP client library): written from the Synctool worker's calls only.
namespace LDAPLibrary.Enums
{
    /// <summary>How the admin user binds: with a plain distinguished name or as a Windows (NTLM/Negotiate) account.</summary>
    public enum LDAPAdminMode
    {
        Anonymous,
        Admin,
        NTLM
    }

    /// <summary>The outcome a log message is written for.</summary>
    public enum LdapState
    {
        LdapConnectionSuccess,
        LdapConnectionError,
        LdapSearchUserSuccess,
        LdapSearchUserError
    }
}
