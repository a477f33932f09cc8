/*
 * Holds one string in a dependency property so it can be the target of a binding; ToString returns
 * that string, which stays null until something sets it.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Custom
{
    public class BindableValue : DependencyObject
    {
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(BindableValue), new FrameworkPropertyMetadata());

        public override string ToString()
        {
            return Value;
        }
    }
}
