/*
 * Visibility converter that reverses the equality-based base class.
 */
using System.Windows;

namespace Melvimex.Internal.WPF.Converters
{
  public class NotEqualToVisibilityConverter : EqualToVisibilityConverter
  {
    #region -- Protected Methods         ---------------------------------------

    /// <summary>
    /// Visible from the base becomes Collapsed; any other state, including Hidden, becomes Visible.
    /// </summary>
    protected override object GetVisibility(object value, object parameter)
    {
      if ((Visibility)base.GetVisibility(value, parameter) == Visibility.Visible)
      {
        return Visibility.Collapsed;
      }

      return Visibility.Visible;
    }

    #endregion -- Protected Methods --
  }
}
