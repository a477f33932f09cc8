/*
 * A hidden element that holds one object value, so XAML can route a binding through it.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// Helper object to relay values.
    /// </summary>
    public class BindingRelay : FrameworkElement
    {
        public BindingRelay() : base()
        {
            // Collapsed, so it takes no layout space and draws nothing while still sitting in the
            // tree.
            Visibility = Visibility.Collapsed;
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        "Value", typeof(object), typeof(BindingRelay), new FrameworkPropertyMetadata());
    }
}
