/*
 * Signals that the unsupported-versions data could not be obtained. It carries a fixed message
 * and, optionally, the underlying exception as its inner exception.
 */
using System.ComponentModel;

namespace Melvimex.Internal.Support.Exception
{
    [Localizable(false)]
    public class UnsupportedVersionsRetrievalException : System.Exception
    {
        public UnsupportedVersionsRetrievalException(System.Exception innerException = null)
            : base("Failed to retrieve unsupported versions data.", innerException)
        {
        }
    }
}
