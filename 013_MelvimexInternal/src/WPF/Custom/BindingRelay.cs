/*
 * A framework element that carries one object-valued dependency property, so a value can be bound
 * in at one place and read back by other bindings that name this element.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Custom
{
    public class BindingRelay : FrameworkElement
    {
        public BindingRelay()
        {
            // Hidden means the relay never renders, though it still takes part in layout.
            Visibility = System.Windows.Visibility.Hidden;
        }

        public object Value
        {
            get
            {
                return GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(BindingRelay), new FrameworkPropertyMetadata());
    }
}
