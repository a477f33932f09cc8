// Stand-in for WPF's PresentationFramework under Mono: the base types and interfaces of the add-in's WPF classes, empty, and the
// dependency properties whose metadata the add-in's start-up overrides.
namespace System.Windows
{
	public class FrameworkElement : DependencyObject { }
	public class FrameworkContentElement : DependencyObject { }
	public class ResourceDictionary { }
	public class Window : Controls.ContentControl { }
	public class Application { }

	// MelvimexMain.Start overrides the tooltip duration's metadata.
	public class FrameworkPropertyMetadata : PropertyMetadata
	{
		public FrameworkPropertyMetadata() { }

		public FrameworkPropertyMetadata(object defaultValue) : base(defaultValue) { }
	}
}

namespace System.Windows.Controls
{
	public class Control : FrameworkElement { }
	public class ContentControl : Control { }
	public class UserControl : ContentControl { }
	public class Button : ContentControl { }
	public class Image : FrameworkElement { }
	public class Panel : FrameworkElement { }
	public class WrapPanel : Panel { }
	public class TextBlock : FrameworkElement { }
	public class DataTemplateSelector { }

	public static class ToolTipService
	{
		public static readonly DependencyProperty ShowDurationProperty = DependencyProperty.Register("ShowDuration", typeof(int), typeof(ToolTipService));
	}
}

namespace System.Windows.Data
{
	public class Binding : System.Windows.Markup.MarkupExtension
	{
		public override object ProvideValue(IServiceProvider serviceProvider) => this;
	}

	public interface IValueConverter { }
	public interface IMultiValueConverter { }
}

namespace System.Windows.Markup
{
	public interface IStyleConnector { }
}
