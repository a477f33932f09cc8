/*
 * Inverts EqualToBooleanConverter's comparison, giving true when the values differ.
 */
namespace Melvimex.Internal.WPF.Converters
{
    public class NotEqualToBooleanConverter : EqualToBooleanConverter
    {
        protected override bool GetBoolean(object value, object parameter) => !base.GetBoolean(value, parameter);
    }
}
