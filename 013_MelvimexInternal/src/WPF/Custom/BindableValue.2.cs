/*
 * A dependency object that holds one bindable string value.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Custom
{
    public class BindableValue : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
                "Value", typeof(string), typeof(BindableValue), new FrameworkPropertyMetadata()
                );

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Returns Value itself, so an unset instance gives null rather than the type name.
        /// </summary>
        public override string ToString() => Value;
    }
}
