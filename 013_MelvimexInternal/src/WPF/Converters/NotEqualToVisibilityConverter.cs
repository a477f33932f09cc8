/*
 * Flips EqualToVisibilityConverter's result: Visible becomes Collapsed, and any other value,
 * Hidden included, becomes Visible.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Converters
{
    public class NotEqualToVisibilityConverter : EqualToVisibilityConverter
    {
        protected override object GetVisibility(object value, object parameter) => (Visibility)base.GetVisibility(value, parameter) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
    }
}
