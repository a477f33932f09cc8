/*
 * Maps a country code string to a flag image read from a PNG embedded in this assembly. Each
 * decoded BitmapImage goes into a static cache shared by all instances, so a code is read from
 * resources only once. Failures are logged through the core logger and return null, and
 * ConvertBack is not supported.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Localization;

namespace Melvimex.Internal.WPF.Converters
{
    public class CountryToFlagConverter : IValueConverter
    {
        private static readonly ConcurrentDictionary<string, BitmapImage> _countryFlagCache = new ConcurrentDictionary<string, BitmapImage>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var flagCode = value as string;
            try
            {
                // Upper-casing makes "nl" and "NL" share one cache entry and one resource name; a
                // null or non-string value throws here, is logged and returns null.
                flagCode = flagCode.ToUpper();

                if (_countryFlagCache.ContainsKey(flagCode))
                {
                    return _countryFlagCache[flagCode];
                }

                var assembly = Assembly.GetExecutingAssembly();
                string resourceName = "Melvimex.Internal.WPF.Resources.Images.Flags." + flagCode + ".png";

                var stream = assembly.GetManifestResourceStream(resourceName);
                // A code with no embedded PNG returns null without being cached, so it is searched
                // for again on the next call.
                if (stream == null)
                {
                    return null;
                }

                var flagSource = new BitmapImage();
                flagSource.BeginInit();
                flagSource.StreamSource = stream;
                flagSource.EndInit();

                _countryFlagCache.TryAdd(flagCode, flagSource);

                return flagSource;
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
