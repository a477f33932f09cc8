/*
 * Converter that shows an element only when its content is wider than the space it was given,
 * which detects trimmed text. It expects the bound value to be the element itself, not its text.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Melvimex.Internal.WPF.Converters
{
  public class TrimmedTextBlockVisibilityConverter : IValueConverter
  {
    #region -- Public Methods            ---------------------------------------

    /// <summary>
    /// Any value that is not a FrameworkElement yields Collapsed.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is FrameworkElement textBlock)
      {
        return GetTextBlockVisibility(textBlock);
      }
      return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

    #endregion -- Public Methods --

    #region -- Private Methods           ---------------------------------------

    /// <summary>
    /// Measuring with unlimited space makes DesiredSize the natural, untrimmed width, and it also
    /// updates the element's DesiredSize as a side effect. Example: ActualWidth 120 against a
    /// desired width of 180 gives Visible. Before the first layout ActualWidth is 0, so any element
    /// with content counts as trimmed. Exceptions give Collapsed.
    /// </summary>
    private Visibility GetTextBlockVisibility(FrameworkElement textBlock)
    {
      try
      {
        textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
        return textBlock.ActualWidth < textBlock.DesiredSize.Width ? Visibility.Visible : Visibility.Collapsed;
      }
      catch
      {
        return Visibility.Collapsed;
      }
    }

    #endregion -- Private Methods --
  }
}
