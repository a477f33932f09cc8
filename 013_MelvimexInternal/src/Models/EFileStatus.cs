/*
 * File statuses numbered 0 to 7 by declaration order, with NoFile as the default value.
 */
namespace Melvimex.Internal.Models
{
    public enum EFileStatus
    {
        NoFile,
        NotAccessible,
        Local,
        Uploading,
        OnServer,
        CreatingZip,
        UploadFailedCanRetry,
        UploadFailedCannotRetry
    }
}
