/*
 * Sync states that start at 1, so Synced is 2, SentItemsFolderError is 3, and default(SyncStatus)
 * has no named member.
 */
namespace Melvimex.Accounts
{
    public enum SyncStatus
    {
        Syncing = 1,
        Synced,
        SentItemsFolderError
    }
}
