/*
 * Outcomes that the about dialog shows for its update and connection check.
 */
namespace Melvimex.OfficePlugin.ViewModels.Models
{
    public enum UpdateStatusType
    {
        Checking,
        UpToDate,
        NewVersion,
        CannotUpdate,
        NoConnection
    }
}
