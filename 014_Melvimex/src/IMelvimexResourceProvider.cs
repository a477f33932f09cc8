using System.Globalization;

namespace Melvimex
{
    /// <summary>
    /// Interface for getting resource strings
    /// </summary>
    public interface IMelvimexResourceProvider
    {
        /// <summary>
        /// showLabelWhenNull defaults to true, and culture defaults to null when omitted.
        /// </summary>
        string GetString(string key, bool showLabelWhenNull = true, CultureInfo culture = null);
    }
}
