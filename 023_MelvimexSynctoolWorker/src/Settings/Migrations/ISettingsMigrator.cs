/*
 * Converts Version0 MelvimexSyncSettings into the current SyncSettings, reporting progress.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Settings.Migrations
{
    interface ISettingsMigrator
    {
        SyncSettings Migrate(Version0.MelvimexSyncSettings oldSettings, ISyncProgress progress);
    }
}
