/*
 * Kinds of local sync source; Random is the member the Version0 enum lacks.
 */
namespace Melvimex.Synctool.Worker.Settings.Current
{
    public enum EMelvimexLocalSyncSettingsType
    {
        LDAP,
        Excel,
        Exchange,
        Random
    }
}
