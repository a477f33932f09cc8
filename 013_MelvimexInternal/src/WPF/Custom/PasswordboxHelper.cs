/*
 * Adds a BoundPassword attached property to PasswordBox so the password can be bound both ways: a
 * new bound value is written into the box, and the PasswordChanged handler copies what the user
 * types back into the property. The handler is subscribed by the property's change callback, so
 * typing flows back only after BoundPassword has changed at least once.
 */
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom
{
    public static class PasswordboxHelper
    {
        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(
            "BoundPassword",
            typeof(string),
            typeof(PasswordboxHelper),
            new PropertyMetadata(null, OnBoundPasswordChanged));

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPasswordProperty, value);
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            // Setting the property re-enters OnBoundPasswordChanged, which finds that the box
            // already holds this text and skips the write.
            SetBoundPassword(passwordBox, passwordBox.Password);
        }

        private static void OnBoundPasswordChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox box))
            {
                return;
            }

            // Unsubscribes the eventhandler before assigning the new bound password. After assigning the new bound
            // password, the eventhandler must be subscribed again. This must happen, avoiding an infinite loop
            box.PasswordChanged -= HandlePasswordChanged;

            var newPassword = (string)e.NewValue;

            if (box.Password != newPassword)
            {
                box.Password = newPassword;
            }

            // Removing before adding keeps exactly one subscription however often the callback
            // runs.
            box.PasswordChanged += HandlePasswordChanged;
        }
    }
}
