/*
 * Exception for a failed authentication that carries a reason. The reason is written into the
 * message and cannot be changed after construction.
 */
using System;
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class AuthenticationException : System.Exception
    {
        public AuthenticationErrorReason Reason { get; }

        public AuthenticationException(AuthenticationErrorReason reason, System.Exception innerException = null)
            : base($"Authentication failed. Reason: {reason}.", innerException)
        {
            Reason = reason;
        }
    }
}
