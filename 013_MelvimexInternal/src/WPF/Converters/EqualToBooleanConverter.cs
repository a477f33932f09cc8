using System;
using System.Globalization;
using System.Windows.Data;

namespace Melvimex.Internal.WPF.Converters;

/// <summary>
/// True when the bound value equals the parameter (or one item of an array parameter), by the same
/// rule as EqualToVisibilityConverter. NotEqualToBooleanConverter inverts it.
/// </summary>
public class EqualToBooleanConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return GetBoolean(value, parameter);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    protected virtual bool GetBoolean(object? value, object? parameter)
    {
        if (value is null || parameter is null)
        {
            return value is null && parameter is null;
        }

        if (value.Equals(parameter) || value.ToString() == parameter.ToString())
        {
            return true;
        }

        if (parameter is Array items)
        {
            foreach (var p in items)
            {
                // Each item is tested by this class's own rule, not an inverting override's.
                if (new EqualToBooleanConverter().GetBoolean(value, p))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
