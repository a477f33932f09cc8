/*
 * Multi-binding converter that returns true when the first of exactly two bound values is
 * numerically greater than the second, and false otherwise. Each value is parsed from its ToString
 * form, and GetValue is virtual so subclasses can change the comparison.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Melvimex.Internal.WPF.Converters
{
    public class LargerThanMultiverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return GetValue(values, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected virtual bool GetValue(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (values == null || values.Length != 2)
            {
                return false;
            }

            var actual = values.Select<object, double?>(GetDoubleValue).ToList();

            // Any null or unparsable value gives false; for example "3" and 2.5 give true, while 2
            // and 2 give false.
            if (!actual.Contains(null))
            {
                return actual[0] > actual[1];
            }

            return false;
        }

        private double? GetDoubleValue(object expression)
        {
            double value;
            if (expression != null && double.TryParse(expression.ToString(), out value))
            {
                return value;
            }

            return null;
        }
    }
}
