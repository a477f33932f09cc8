using System.Globalization;
using System.Windows.Data;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Views.Converters
{
    /// <summary>
    /// Looks up [dictionary, key, source] (a settings page's ValidatorResult or the profile overview's ViewStates, a
    /// property path or view name, and the source: none or null for the profile's own entry) and gives the entry's
    /// ErrorMessage when its state isn't OK, else "" (the styles that show it collapse an empty text).
    /// </summary>
    public class ValidationMessageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var results = values[0] as Dictionary<Tuple<string, SourceSettings>, ValidationResult>;
            var key = Tuple.Create(values[1] as string, values.ElementAtOrDefault(2) as SourceSettings);
            return results != null && results.TryGetValue(key, out var result) && result.State != EValidationState.OK
                ? result.ErrorMessage ?? ""
                : "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
