/*
 * Base for factories registered in the type registry. The registry calls Initialize, which stores
 * the registry and the logger fetched from it; the generic subclass adds the abstract Create. The
 * logger must be registered as an object before Initialize runs, or _logger stays null.
 */
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Infrastructure
{
    internal abstract class FactoryBase : IFactoryBase
    {
        #region Fields

        protected TypeRegistery _factories;
        protected ISyncLogger _logger;

        #endregion

        #region Methods

        /// <summary>
        /// Always returns true, so the registry's initialize loop never stops at this base
        /// implementation.
        /// </summary>
        public bool Initialize(TypeRegistery factories)
        {
            _factories = factories;
            _logger = factories.GetObject<ISyncLogger>();
            return true;
        }

        #endregion
    }

    internal abstract class FactoryBase<C> : FactoryBase, IFactory<C>
    {
        #region Methods

        public abstract C Create(SyncSettings settings);

        #endregion
    }
}
