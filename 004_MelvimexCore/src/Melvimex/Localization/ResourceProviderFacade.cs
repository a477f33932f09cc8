/*
 * Passes each text lookup straight to ResourceProvider, so missing keys and culture names behave
 * as they do there.
 */
using Melvimex.OfficePlugin.Legacy;

namespace Melvimex.Localization
{
    /// <summary>
    /// Serves <see cref="IResourceProviderFacade"/> from <see cref="Provider.ResourceProvider"/>.
    /// </summary>
#pragma warning disable CS0618 // the facade is obsolete but still requested by its callers
    internal class ResourceProviderFacade : IResourceProviderFacade
    {
        /// <summary>
        /// showLabelWhenNull goes in as returnEmptyIfKeyIsNotFound: true turns a missing key into
        /// an empty string, and false gives null.
        /// </summary>
        public string GetString(string key, bool showLabelWhenNull = true, string cultureName = "")
            => Provider.ResourceProvider.GetString(key, showLabelWhenNull, cultureName);
    }
#pragma warning restore CS0618
}
