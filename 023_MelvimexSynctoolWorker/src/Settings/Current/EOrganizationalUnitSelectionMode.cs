/*
 * Modes for choosing an organizational unit; the Version0 enum has no None.
 */
namespace Melvimex.Synctool.Worker.Settings.Current
{
    public enum EOrganizationalUnitSelectionMode
    {
        None,
        DomainName,
        Custom
    }
}
