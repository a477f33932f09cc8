/*
 * Exception for a failed attempt to send an MFA code. Its settable reason also appears in the
 * message.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class MFACodeSendException : System.Exception
    {
        public MFACodeSendReason Reason { get; set; }

        public MFACodeSendException(MFACodeSendReason reason)
            : base($"Sending MFA code failed. Reason: {reason}")
        {
            Reason = reason;
        }
    }
}
