/*
 * Signals a failed document retrieval. Passing null as the message uses the default text, and an
 * inner exception can be attached.
 */
using System;

namespace Melvimex.Sign.Document.Exception
{
    public class DocumentRetrievalException : System.Exception
    {
        private const string DefaultMessage = "Document retrieval failed.";

        public DocumentRetrievalException(string message = null, System.Exception innerException = null)
            : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
