using System;
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    /// <summary>
    /// Describes an exception that is thrown if the session retrieval has failed.
    /// </summary>
    [Localizable(false)]
    public class SessionRetrievalException : System.Exception
    {
        /// <summary>
        /// Set once in the constructor; the same value also appears in the message.
        /// </summary>
        public SessionRetrievalErrorReason Reason { get; }

        /// <summary>
        /// Initializes a new instance of the SessionRetrievalException class.
        /// </summary>
        /// <param name="reason">
        /// An instance of the <see cref="SessionRetrievalErrorReason"/> describing the reason for the
        /// exception.
        /// </param>
        /// <param name="innerException">An instance of the <see cref="InnerException"/> class.</param>
        public SessionRetrievalException(SessionRetrievalErrorReason reason, System.Exception innerException = null)
            : base($"Failed to retrieve session information. Reason: {reason}.", innerException)
        {
            Reason = reason;
        }
    }
}
