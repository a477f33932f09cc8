/*
 * Maps a bound value to a Visibility for one-way WPF bindings: Visible when the value matches the
 * converter parameter, or any item of an array parameter, and the configured hidden state
 * otherwise; ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Melvimex.Internal.WPF.Converters;

public class EqualToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Collapsed removes the element from layout; the second constructor can choose Hidden instead.
    /// </summary>
    private readonly Visibility _notVisible = Visibility.Collapsed;

    public EqualToVisibilityConverter()
    {
    }

    public EqualToVisibilityConverter(Visibility notVisible)
    {
        _notVisible = notVisible;
    }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return GetVisibility(value, parameter);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    protected virtual object GetVisibility(object? value, object? parameter)
    {
        // Two nulls count as a match, while exactly one null never does.
        if (value is null && parameter is null)
        {
            return Visibility.Visible;
        }
        if (value is null || parameter is null)
        {
            return _notVisible;
        }
        // The ToString comparison lets a XAML string parameter such as "3" match an int 3, or
        // "Open" match an enum member named Open.
        if (value.Equals(parameter) || value.ToString() == parameter.ToString())
        {
            return Visibility.Visible;
        }

        if (parameter.GetType()
                     .IsArray)
        {
            foreach (var p in (Array)parameter)
            {
                // Each array item is tested recursively, so nested arrays are searched and a null
                // item matches only a null value; by this class's own rule, not an inverting override's.
                if ((Visibility)new EqualToVisibilityConverter(_notVisible).GetVisibility(value, p) == Visibility.Visible)
                {
                    return Visibility.Visible;
                }
            }
        }

        // Reached when nothing matched, including for an empty array parameter.
        return _notVisible;
    }
}
