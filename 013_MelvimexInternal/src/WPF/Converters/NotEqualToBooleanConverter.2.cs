
/*
 * Boolean converter that returns the inverse of its equality-based base class.
 */
namespace Melvimex.Internal.WPF.Converters
{
  public class NotEqualToBooleanConverter : EqualToBooleanConverter
  {
    #region -- Protected Methods         ---------------------------------------

    /// <summary>
    /// Negates whatever the base comparison decides for the value and parameter.
    /// </summary>
    protected override bool GetBoolean(object value, object parameter)
    {
      return !base.GetBoolean(value, parameter);
    }

    #endregion -- Protected Methods --
  }
}
