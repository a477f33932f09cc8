/*
 * Shows or collapses an element by comparing the bound value, as a number, with a parameter made
 * of one operator character and a number, such as ">5", "<0" or "=1". Convert hands both to
 * GetVisibility, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Melvimex.Internal.WPF.Converters
{
    public class CompareVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetVisibility(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// double.TryParse without a format provider uses the thread's current culture, not the
        /// culture argument passed to Convert.
        /// </summary>
        private double? GetDoubleValue(object expression)
        {
            double value;
            if (double.TryParse(expression.ToString(), out value))
            {
                return value;
            }

            return null;
        }

        private object GetVisibility(object value, object parameter)
        {
            // A missing, non-string or one-character parameter has no number to compare with, so
            // the element stays visible.
            if (!(parameter is string) || ((string)parameter).Trim().Length <= 1)
            {
                return Visibility.Visible;
            }

            if (value == null)
            {
                return Visibility.Collapsed;
            }

            var expression = ((string)parameter).Trim();

            // For " > 5 " the trimmed expression is "> 5" and the text after the operator trims to
            // "5", giving 5.0; a bound value of 7 then yields Visible.
            var paramValue = GetDoubleValue(expression.Substring(1).Trim());
            var actualValue = GetDoubleValue(value);

            if (!paramValue.HasValue)
            {
                return Visibility.Visible;
            }

            if (!actualValue.HasValue)
            {
                return Visibility.Collapsed;
            }

            var symbol = expression.First();

            if (symbol == '>')
            {
                return actualValue.Value > paramValue.Value ? Visibility.Visible : Visibility.Collapsed;
            }

            if (symbol == '<')
            {
                return actualValue.Value < paramValue.Value ? Visibility.Visible : Visibility.Collapsed;
            }

            if (symbol == '=')
            {
                return actualValue.Value == paramValue.Value ? Visibility.Visible : Visibility.Collapsed;
            }

            // Any other leading character, for example "!5", collapses the element.
            return Visibility.Collapsed;
        }
    }
}
