/*
 * Looks up localized strings from the ResourceManager a derived class supplies. When no culture is
 * passed, it uses the shared application state's Culture.
 */
using System;
using System.Globalization;
using System.Resources;

namespace Melvimex
{
    public abstract class ResourceProviderBase
    {
        private readonly IApplicationState _applicationState;

        public ResourceProviderBase(IApplicationState applicationState)
        {
            _applicationState = applicationState;
        }

        protected abstract ResourceManager Resources { get; }

        public string GetString(string key, bool showLabelWhenNull = true, CultureInfo culture = null)
        {
            // Whitespace-only keys also throw ArgumentNullException.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key), "Key cannot be null!");
            }

            // If the state's Culture is also null, ResourceManager falls back to the current UI
            // culture.
            if (culture == null)
            {
                culture = _applicationState.Value.Culture;
            }

            var result = Resources.GetString(key, culture);

            // A missing key returns the bracketed key, so "Title" gives "[Title]". Passing
            // showLabelWhenNull as false returns null instead.
            if (result == null && showLabelWhenNull)
                return "[" + key + "]";
            else
                return result;
        }
    }
}
