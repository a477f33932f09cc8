/*
 * Exception for a failed password change, carrying only a fixed message.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class PasswordChangeException : System.Exception
    {
        public PasswordChangeException()
            : base("Failed to change password")
        {
        }
    }
}
