// Stand-in for WPF's PresentationCore under Mono: the types the add-in's start-up touches.
namespace System.Windows.Media
{
	public struct Color
	{
		public byte A { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }
	}
}

namespace System.Windows.Media.Imaging
{
	// The add-in's image caches declare fields of this type (loaded at start-up); no behaviour.
	public class BitmapImage { }
}

namespace System.Windows.Media.Animation
{
	// ApplicationConfiguration may override the timelines' frame rate.
	public abstract class Timeline : DependencyObject
	{
		public static readonly DependencyProperty DesiredFrameRateProperty = DependencyProperty.Register("DesiredFrameRate", typeof(int?), typeof(Timeline));
	}
}
