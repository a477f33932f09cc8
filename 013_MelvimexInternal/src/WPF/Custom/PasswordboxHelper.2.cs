using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Custom
{
    /// <summary>
    /// This class is a XAML-helper for the WPF-designer programs.
    /// By adding this class, you can add Password bindings to PasswordBox controls that implement a Bindable Password
    /// </summary>
    public static class PasswordboxHelper
    {
        #region Props

        public static readonly DependencyProperty BoundPasswordProperty =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordboxHelper), new PropertyMetadata(null, OnBoundPasswordChanged));

        #endregion Props

        #region Functions

        public static string GetBoundPassword(DependencyObject dp) => (string)dp.GetValue(BoundPasswordProperty);

        public static void SetBoundPassword(DependencyObject dp, string value) => dp.SetValue(BoundPasswordProperty, value);

        /// <summary>
        /// Copies the box's Password into the attached property on every change. The box only
        /// raises this after OnBoundPasswordChanged has run once.
        /// </summary>
        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox box = sender as PasswordBox;
            SetBoundPassword(box, box.Password);
        }

        /// <summary>
        /// The first binding value attaches the listener, so the property must be set at least once
        /// for edits in the box to flow back.
        /// </summary>
        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox box)) return;

            // only handle this event when the property is attached to a PasswordBox;
            // detach the handler while the password is updated so the change is not fed back
            box.PasswordChanged -= HandlePasswordChanged;

            string newPassword = (string)e.NewValue;
            // Skips the assignment when the text is already equal, which keeps the caret and
            // avoids raising an extra change event.
            if (box.Password != newPassword)
            {
                box.Password = newPassword;
            }

            box.PasswordChanged += HandlePasswordChanged;
        }
        #endregion Functions
    }
}
