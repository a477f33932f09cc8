/*
 * A Binding whose ConverterCulture is read from the application state once, when the binding
 * object is constructed.
 */
using System.Windows.Data;

namespace Melvimex.Internal.WPF.Custom
{
    public class CultureBinding : Binding
    {
        public CultureBinding()
        {
            ConverterCulture = ApplicationStateInstance.Instance.Value.Culture;
        }
    }
}
