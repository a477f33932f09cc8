// Stand-in for MahApps.Metro's MahApps.Metro.Behaviors (no registry serves it here), written from the Synctool
// app's ValidationHelper: an attached Password on a PasswordBox that follows what is typed and can be bound.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Behaviors
{
    public static class PasswordBoxBindingBehavior
    {
        /// <summary>
        /// Starts unset (null), so that any bound value, an empty one too, hooks the box.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxBindingBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        public static string GetPassword(DependencyObject element) => (string)element.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject element, string value) => element.SetValue(PasswordProperty, value);

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox box)
            {
                box.PasswordChanged -= Box_PasswordChanged;
                var value = (string)e.NewValue ?? string.Empty;
                if (box.Password != value)
                    box.Password = value;
                box.PasswordChanged += Box_PasswordChanged;
            }
        }

        private static void Box_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            SetPassword(box, box.Password);
        }
    }
}
