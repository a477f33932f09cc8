// Stand-in for MahApps.Metro's MahApps.Metro.Behaviors (no registry serves it here), written from the Synctool
// app's ValidationHelper: an attached Password on a PasswordBox that follows what is typed and can be bound.
// MaterialDesignThemes.Wpf's PasswordBoxAssist.Password is this same property.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Behaviors
{
    public static class PasswordBoxBindingBehavior
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxBindingBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        /// <summary>
        /// Every box is hooked, not only those whose Password changes: a bound null changes nothing, and what is
        /// typed must still reach the binding.
        /// </summary>
        static PasswordBoxBindingBehavior()
        {
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(Box_PasswordChanged));
        }

        public static string GetPassword(DependencyObject element) => (string)element.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject element, string value) => element.SetValue(PasswordProperty, value);

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var value = (string)e.NewValue ?? string.Empty;
            if (d is PasswordBox box && box.Password != value)
                box.Password = value;
        }

        /// <summary>
        /// Only a box whose Password is set or bound here takes what is typed.
        /// </summary>
        private static void Box_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            if (box.ReadLocalValue(PasswordProperty) != DependencyProperty.UnsetValue && GetPassword(box) != box.Password)
                SetPassword(box, box.Password);
        }
    }
}
