/*
 * Thrown by TrustedClientService.VerifyToken when the response is neither OK with content, nor
 * Conflict, nor NotFound.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class TrustedClientVerificationException : System.Exception
    {
        public TrustedClientVerificationException()
            : base("Failed to verify trusted client token.")
        {
        }
    }
}
