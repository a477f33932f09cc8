/*
 * Signals an invalid document, such as a missing uuid in DocumentFactory. A null message falls
 * back to the default text.
 */
using System.ComponentModel;

namespace Melvimex.Sign.Document.Exception
{
    [Localizable(false)]
    public class DocumentInvalidException : System.Exception
    {
        private const string DefaultMessage = "Document invalid";

        public DocumentInvalidException(string message = null, System.Exception innerException = null)
            : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
