/*
 * Inverts the inherited result: where the base converter gives Visible this returns Hidden, and
 * any other result becomes Visible.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Converters
{
    public class NotEqualToVisibilityConverterHidden : EqualToVisibilityConverter
    {
        protected override object GetVisibility(object value, object parameter)
        {
            if ((Visibility)base.GetVisibility(value, parameter) == Visibility.Visible)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }
    }
}
