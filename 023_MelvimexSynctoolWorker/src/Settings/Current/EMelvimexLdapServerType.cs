/*
 * Selects the LDAP server kind, either MicrosoftAD or Custom.
 */
namespace Melvimex.Synctool.Worker.Settings.Current
{
    public enum EMelvimexLdapServerType
    {
        MicrosoftAD,
        Custom
    }
}
