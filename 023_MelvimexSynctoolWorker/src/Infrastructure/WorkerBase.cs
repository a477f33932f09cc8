/*
 * Base for workers that carry the sync settings, the type registry and a logger. The logger is
 * resolved once in the constructor, so it must be registered before a worker is built. CreateSteps
 * passes the same registry and settings to FactorySteps.Create.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Infrastructure
{
    internal class WorkerBase
    {
        #region Fields

        protected readonly TypeRegistery _factories;
        protected readonly ISyncLogger _logger;
        protected readonly SyncSettings _settings;

        #endregion

        #region Constructor

        public WorkerBase(SyncSettings settings, TypeRegistery factories)
        {
            _settings = settings;
            _factories = factories;
            _logger = factories.GetObject<ISyncLogger>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call builds a fresh FactorySteps from the stored registry and settings.
        /// </summary>
        public FactorySteps CreateSteps()
        {
            return FactorySteps.Create(_factories, _settings);
        }

        #endregion
    }
}
