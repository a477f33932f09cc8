/*
 * Exception for a failed MFA code verification, with a fixed message and no reason.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class MFACodeVerificationException : System.Exception
    {
        public MFACodeVerificationException()
            : base("Failed to verify MFA code.")
        {
        }
    }
}
