/*
 * Incoming-file statuses with explicit numbers 0 to 7, so reordering the members leaves each
 * member's number unchanged.
 */
namespace Melvimex.Internal.Models
{
    public enum EIncomingFileStatus
    {
        Unknown = 0,
        OnServer = 1,
        PendingDownload = 2,
        Downloading = 3,
        Local = 4,
        Error = 5,
        NotAccessible = 6,
        OnExternalDomain = 7
    }
}
