/*
 * Signals a failed upload, with an optional message that becomes the default when null, and an
 * optional inner exception.
 */
using System.ComponentModel;

namespace Melvimex.Sign.Document.Exception
{
    [Localizable(false)]
    public class DocumentUploadException : System.Exception
    {
        private const string DefaultMessage = "Document upload failed";

        public DocumentUploadException(string message = null, System.Exception innerException = null)
            : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
