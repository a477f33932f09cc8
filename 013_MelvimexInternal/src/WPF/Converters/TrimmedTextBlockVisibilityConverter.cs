using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Melvimex.Internal.WPF.Converters
{
    /// <summary>
    /// Shows something, such as a "Show" button, only when the bound element's text is cut off at
    /// its current width.
    /// </summary>
    public class TrimmedTextBlockVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a FrameworkElement, including null, gives Collapsed.
            if (value is FrameworkElement item)
            {
                return GetTextBlockVisibility(item);
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private Visibility GetTextBlockVisibility(FrameworkElement textBlock)
        {
            try
            {
                // Measuring against infinite space makes DesiredSize the width the full text would
                // need. If ActualWidth is smaller than that, the text is being trimmed.
                textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            
                return textBlock.ActualWidth < textBlock.DesiredSize.Width ? Visibility.Visible : Visibility.Collapsed;
            }
            catch
            {
                // In some cases (when the LabelText is empty for example), we can get an exception. When this happens, we don't want to show the "Show" button.
                return Visibility.Collapsed;
            }
        }
    }
}
