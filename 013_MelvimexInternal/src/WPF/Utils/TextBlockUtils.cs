/*
 * Adds an attached AutoTooltip property for TextBlocks. When it is set to true, the text is
 * trimmed with an ellipsis and gets a tooltip holding the full text whenever the text does not
 * fit; the tooltip is recomputed on each size change. Setting it to false only unsubscribes, so
 * the trimming and any current tooltip stay. Other element types are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF.Utils
{
    public static class TextBlockUtils
    {
        public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached(
            "AutoTooltip",
            typeof(bool),
            typeof(TextBlockUtils),
            new PropertyMetadata(false, OnAutoTooltipPropertyChanged));

        public static bool GetAutoTooltip(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoTooltipProperty);
        }

        public static void SetAutoTooltip(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoTooltipProperty, value);
        }

        /// <summary>
        /// Measures the text as formatted text in the block's font with no width limit, so it is
        /// not wrapped. For example, text 180 pixels wide in a block 120 pixels wide gets the
        /// tooltip. Failures are logged and leave the tooltip as it was.
        /// </summary>
        private static void ComputeAutoTooltip(TextBlock textBlock)
        {
            try
            {
                textBlock.Measure(new Size(textBlock.ActualWidth, double.PositiveInfinity));
                var actualWidth = textBlock.ActualWidth;
                var formattedText = new FormattedText(textBlock.Text,
                                                      System.Globalization.CultureInfo.CurrentCulture, textBlock.FlowDirection,
                                                      new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                                                      textBlock.FontSize,
                                                      // This brush does not matter since we use the geometry of the text.
                                                      new SolidColorBrush(Colors.Black));

                // The tooltip holds the full text only when the text's width exceeds the
                // rendered width. Otherwise it is cleared, so text that fits has no tooltip.
                if (formattedText.Width > actualWidth)
                {
                    textBlock.SetValue(ToolTipService.ToolTipProperty, textBlock.Text);
                }
                else
                {
                    textBlock.SetValue(ToolTipService.ToolTipProperty, null);
                }
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        private static void OnAutoTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (d is not TextBlock textBlock)
                {
                    return;
                }
                // Enabling computes the tooltip at once for the current size and then again on
                // each SizeChanged. The handler is static, so one method serves every block.
                if (e.NewValue.Equals(true))
                {
                    textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                    ComputeAutoTooltip(textBlock);
                    textBlock.SizeChanged += TextBlock_SizeChanged;
                }
                else
                {
                    textBlock.SizeChanged -= TextBlock_SizeChanged;
                }
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        /// <summary>
        /// Each resize can change whether the text fits, so the tooltip is recomputed.
        /// </summary>
        private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is TextBlock textBlock)
            {
                ComputeAutoTooltip(textBlock);
            }
        }
    }
}
