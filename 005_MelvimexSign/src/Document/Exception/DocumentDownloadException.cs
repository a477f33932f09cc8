/*
 * Signals a failed document download. [Localizable(false)] marks its message as not for
 * translation, and a null message falls back to the fixed default.
 */
using System.ComponentModel;

namespace Melvimex.Sign.Document.Exception
{
    [Localizable(false)]
    public class DocumentDownloadException : System.Exception
    {
        private const string DefaultMessage = "Document download failed.";

        public DocumentDownloadException(string message = null, System.Exception innerException = null)
            : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
