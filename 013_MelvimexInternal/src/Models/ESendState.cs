/*
 * Send-flow stages in declaration order, from Before = 0 to SendConfirmation = 7.
 */
namespace Melvimex.Internal.Models
{
    public enum ESendState
    {
        Before,
        CheckUploads,
        CheckFiles,
        Validate,
        Violations,
        SendMessage,
        After,
        SendConfirmation
    }
}
