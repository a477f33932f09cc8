/*
 * Exception for a failed token revocation, optionally wrapping the exception that caused it.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class RevokeException : System.Exception
    {
        public RevokeException(System.Exception innerException = null)
            : base("Failed to revoke the token.", innerException)
        {
        }
    }
}
