/*
 * Signals that no download grant token could be obtained. DownloadController catches exactly this
 * type and then skips the download.
 */
using System.ComponentModel;

namespace Melvimex.Sign.Document.Exception
{
    [Localizable(false)]
    public class DownloadGrantTokenRetrievalException : System.Exception
    {
        private const string DefaultMessage = "DownloadGrantToken retrieval failed.";

        public DownloadGrantTokenRetrievalException(string message = null, System.Exception innerException = null)
            : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
