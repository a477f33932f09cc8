/*
 * A Binding whose ConverterCulture is read from the application state at construction.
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
