using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Melvimex.Synctool.App.Views.Converters
{
    /// <summary>
    /// True gives Collapsed, false Visible: the reverse of WPF's BooleanToVisibilityConverter (the help viewer's
    /// "InvertedBooleanToVisibility" resource).
    /// </summary>
    public class InvertedBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is Visibility.Visible);
        }
    }
}
