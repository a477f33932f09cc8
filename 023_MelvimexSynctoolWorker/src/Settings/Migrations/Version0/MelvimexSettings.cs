/*
 * Version0 copies of the settings enums, kept apart from the current ones. Numeric values differ
 * between the two sets: DomainName is 0 here but 1 in the current
 * EOrganizationalUnitSelectionMode, because None comes first there.
 */
using Newtonsoft.Json;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.Worker.Settings.Migrations.Version0
{
    public enum EMelvimexLdapServerType
    {
        MicrosoftAD,
        Custom
    }

    public enum EMelvimexLocalSyncSettingsType
    {
        LDAP,
        Excel,
        Exchange
    }

    public enum OrganizationalUnitSelectionMode
    {
        DomainName,
        Custom
    }
}
