using System.Globalization;
using System.Windows.Data;

namespace Melvimex.Synctool.App.Views.Converters
{
    /// <summary>
    /// Hands the bound values on as one object[]: the [viewName, source] parameter of the profile's source pages.
    /// </summary>
    public class ToArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.ToArray();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
