using System.Globalization;

namespace Melvimex.Localization.Provider
{
    // Inside the namespace, so that Resources is this one and not Melvimex.Resources.
    using Melvimex.Localization.Properties;

    /// <summary>
    /// Looks up the add-in's texts by key.
    /// </summary>
    public static class ResourceProvider
    {
        /// <summary>
        /// A missing key gives an empty text, or null when returnEmptyIfKeyIsNotFound is false. An empty
        /// cultureName uses <see cref="Resources.Culture"/>.
        /// </summary>
        public static string GetString(string key, bool returnEmptyIfKeyIsNotFound = true, string cultureName = "")
        {
            var culture = string.IsNullOrEmpty(cultureName) ? Resources.Culture : CultureInfo.GetCultureInfo(cultureName);
            var value = Resources.ResourceManager.GetString(key, culture);

            if (value is null && returnEmptyIfKeyIsNotFound)
            {
                return string.Empty;
            }

            return value;
        }
    }
}
