using System.Globalization;
using System.Threading;

namespace Melvimex.Localization.Manager
{
    /// <summary>
    /// Makes the add-in's texts follow the culture chosen in the settings.
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>
        /// Texts are looked up in the UI culture (see ResourceProvider), so the application state's
        /// culture becomes the UI culture of this thread and of threads started later, as at start-up.
        /// </summary>
        public static void UpdateValues()
        {
            var culture = ApplicationStateInstance.Instance.Value.Culture;
            if (culture == null)
                return;

            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
