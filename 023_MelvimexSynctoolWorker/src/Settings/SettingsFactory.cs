/*
 * Builds the settings loader, migrator and encryption services. Each call returns a new instance
 * given the shared _factories registry, and the SyncSettings argument is not used.
 */
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Settings.Migrations;

namespace Melvimex.Synctool.Worker.Settings
{
    class SettingsFactory : FactoryBase<ISyncSettingsLoader>, IFactory<ISettingsMigrator>, IFactory<ISettingsEncryption>
    {
        public override ISyncSettingsLoader Create(SyncSettings settings)
        {
            return new SyncSettingsLoader(_factories);
        }

        /// <summary>
        /// Explicit interface implementations let one class serve three IFactory types; callers
        /// reach these through the interface.
        /// </summary>
        ISettingsMigrator IFactory<ISettingsMigrator>.Create(SyncSettings settings)
        {
            return new SettingsMigrator(_factories);
        }

        ISettingsEncryption IFactory<ISettingsEncryption>.Create(SyncSettings settings)
        {
            return new SettingsEncryption(_factories);
        }
    }
}
