// Stand-in for MaterialDesignThemes.Wpf's attached helpers (no registry serves it here), written from the add-in's
// login dialog XAML: HintAssist.Hint carries a hint text; PasswordBoxAssist.Password binds a PasswordBox's
// password both ways (MahApps.Metro's PasswordBoxBindingBehavior.Password, under this name too).
using System.Windows;
using MahApps.Metro.Behaviors;

namespace MaterialDesignThemes.Wpf
{
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint", typeof(object), typeof(HintAssist), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static object GetHint(DependencyObject element) => element.GetValue(HintProperty);

        public static void SetHint(DependencyObject element, object value) => element.SetValue(HintProperty, value);
    }

    public static class PasswordBoxAssist
    {
        public static readonly DependencyProperty PasswordProperty = PasswordBoxBindingBehavior.PasswordProperty.AddOwner(typeof(PasswordBoxAssist));

        public static string GetPassword(DependencyObject element) => PasswordBoxBindingBehavior.GetPassword(element);

        public static void SetPassword(DependencyObject element, string value) => PasswordBoxBindingBehavior.SetPassword(element, value);
    }
}
