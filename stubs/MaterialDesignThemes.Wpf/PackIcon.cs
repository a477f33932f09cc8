// Stand-in for MaterialDesignThemes.Wpf's PackIcon (no registry serves it here), written from the add-in's views
// and code: a plain control with a Kind; the vendor's icon drawings are not reproduced, so it shows blank.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// The kinds the views name (in XAML and through "[imgmd:Kind]" texts).
    /// </summary>
    public enum PackIconKind
    {
        Close,
        ContentCopy,
        DotsVertical,
        InformationOutline,
        Plus,
        Refresh,
        Reload,
        ReplyAll,
        ShieldAlert
    }

    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(default(PackIconKind)));

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }
}
