using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF.Utils
{
	public static class TextBlockUtils
	{
		public static readonly DependencyProperty AutoTooltipProperty =
			DependencyProperty.RegisterAttached("AutoTooltip",
				typeof(bool),
				typeof(TextBlockUtils),
				new PropertyMetadata(false,
					new PropertyChangedCallback(OnAutoTooltipPropertyChanged)));

		public static bool GetAutoTooltip(DependencyObject obj)
		{
			return (bool)obj.GetValue(AutoTooltipProperty);
		}

		public static void SetAutoTooltip(DependencyObject obj, bool value)
		{
			obj.SetValue(AutoTooltipProperty, value);
		}

		private static void ComputeAutoTooltip(TextBlock textBlock)
		{
			try
			{
				// Infinite space gives the width the text wants; with ellipsis trimming this is
				// compared against the rendered width.
				textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				var desiredSize = textBlock.DesiredSize.Width;

				var formattedText = new FormattedText(
					textBlock.Text,
					System.Globalization.CultureInfo.CurrentCulture,
					textBlock.FlowDirection,
					new Typeface(textBlock.FontFamily, 
						textBlock.FontStyle, 
						textBlock.FontWeight, 
						textBlock.FontStretch),
					textBlock.FontSize,
					new SolidColorBrush(Colors.Black));

				// The tooltip is shown only when the text is wider than the measured width, that
				// is, when it is cut off.
				if (desiredSize > textBlock.ActualWidth)
				{
					ToolTipService.SetToolTip(textBlock, textBlock.Text);
				}
				else
				{
					ToolTipService.SetToolTip(textBlock, null);
				}
			}
			catch (Exception e)
			{
				MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e);
			}
		}

		private static void OnAutoTooltipPropertyChanged(DependencyObject d, 
			DependencyPropertyChangedEventArgs e)
		{
			try
			{
				if (!(d is TextBlock textBlock))
					return;

				if (e.NewValue.Equals(true))
				{
					// Ellipsis trimming is forced so cut-off text is visibly marked.
					textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
					ComputeAutoTooltip(textBlock);
					textBlock.SizeChanged += TextBlock_SizeChanged;
				}
				else
				{
					// Turning the property off unhooks the event but leaves any tooltip already
					// set.
					textBlock.SizeChanged -= TextBlock_SizeChanged;
				}
			}
			catch (Exception ex)
			{
				MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(ex);
			}
		}

		private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (!(sender is TextBlock textBlock))
				return;

			ComputeAutoTooltip(textBlock);
		}
	}
}
