/*
 * Signals a failed removal. It takes only an inner exception and always uses its fixed default
 * message.
 */
using System.ComponentModel;

namespace Melvimex.Sign.Document.Exception
{
    [Localizable(false)]
    public class DocumentRemovalException : System.Exception
    {
        private const string DefaultMessage = "Document upload failed.";

        public DocumentRemovalException(System.Exception innerException = null)
            : base(DefaultMessage, innerException)
        {
        }
    }
}
