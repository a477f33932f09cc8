/*
 * Builds the target-side objects from the sync settings: the SCIM data loader through the base
 * factory method, and, through explicit interface implementations, the target filter and the SCIM
 * HTTP client, which uses the configured API and proxy settings.
 */
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Target.DataLoader.SCIM;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target.DataLoader;
using Melvimex.Synctool.Worker.Target.SCIM;

namespace Melvimex.Synctool.Worker.Target.DataLoader
{
    internal class TargetDataLoaderFactory : FactoryBase<ITargetDataLoader>, IFactory<ITargetFilter>, IFactory<IMelvimexScimClient>
    {
        #region Public Methods

        public override ITargetDataLoader Create(SyncSettings settings) => new SCIMDataLoader(settings, _factories);

        ITargetFilter IFactory<ITargetFilter>.Create(SyncSettings settings) => new TargetFilter(settings, _factories);

        /// <summary>
        /// MelvimexScimClient.Create logs and returns null when setup throws, so this factory can
        /// hand out null; SCIMClientWorkerBase reports that through IsValid.
        /// </summary>
        IMelvimexScimClient IFactory<IMelvimexScimClient>.Create(SyncSettings settings) => Target.SCIM.MelvimexScimClient.Create(settings.ApiSettings, SyncGlobalConstants.UserAgentString, settings.ProxySettings, _logger);

        #endregion Public Methods
    }
}
