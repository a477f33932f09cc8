using System.Resources;

namespace Melvimex
{
    /// <summary>
    /// Serves this library's embedded resources through the shared base, which takes the
    /// application state.
    /// </summary>
    internal class MelvimexResourceProvider : ResourceProviderBase, IMelvimexResourceProvider
    {
        public MelvimexResourceProvider(IApplicationState applicationState) : base(applicationState)
        {
        }

        /// <summary>
        /// Points at the generated resource manager for the "Melvimex.Resources" manifest.
        /// </summary>
        protected override ResourceManager Resources => Melvimex.Resources.ResourceManager;
    }
}
