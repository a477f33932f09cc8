// Stand-in for WPF's PresentationFramework under Mono: the base types and interfaces of the add-in's WPF classes, empty.
namespace System.Windows
{
	public class FrameworkElement : DependencyObject { }
	public class FrameworkContentElement : DependencyObject { }
	public class ResourceDictionary { }
	public class Window : Controls.ContentControl { }
	public class Application { }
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
