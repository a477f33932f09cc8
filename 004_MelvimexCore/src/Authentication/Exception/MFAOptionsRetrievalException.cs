/*
 * Exception for a failed retrieval of MFA options. Its reason is of type MFACodeRetrievalReason
 * and also appears in the message.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class MFAOptionsRetrievalException : System.Exception
    {
        public MFACodeRetrievalReason Reason { get; set; }

        public MFAOptionsRetrievalException(MFACodeRetrievalReason reason)
            : base($"Failed to retrieve MFA options. Reason: {reason}")
        {
            Reason = reason;
        }
    }
}
