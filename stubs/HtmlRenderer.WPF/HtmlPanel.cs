// Stand-in for HtmlRenderer.WPF's TheArtOfDev.HtmlRenderer.WPF (no registry serves it here), written from the add-in's
// ScrollableHTMLWrapperControl: a plain control with the HTML in Text; the vendor's HTML layout is not reproduced.
using System.Windows;
using System.Windows.Controls;

namespace TheArtOfDev.HtmlRenderer.WPF
{
    public class HtmlPanel : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(HtmlPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
