/*
 * Exception for a failed embedded card request, with a fixed non-localized message and an optional
 * inner exception.
 */
using System.ComponentModel;

namespace Melvimex.Sign.Message.Exception
{
    [Localizable(false)]
    public class EmbeddedCardRetrievalException : System.Exception
    {
        public EmbeddedCardRetrievalException(System.Exception innerException = null) :
            base("Embedded card retrieval failed.", innerException)
        { }
    }
}
