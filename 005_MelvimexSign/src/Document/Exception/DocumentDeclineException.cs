/*
 * Signals a failed decline, falling back to a fixed default text when no message is given.
 */
using System;

namespace Melvimex.Sign.Document.Exception
{
    /// <summary>
    /// Thrown when decline fails.
    /// </summary>
    public class DocumentDeclineException : System.Exception
    {
        private const string DefaultMessage = "Document declined.";

        /// <summary>
        /// A null message, as when only an inner exception is wrapped, uses DefaultMessage.
        /// </summary>
        public DocumentDeclineException(string message = null, System.Exception innerException = null) : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
