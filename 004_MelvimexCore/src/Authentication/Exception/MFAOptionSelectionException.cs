/*
 * Exception for a failed MFA option selection, with a fixed message and no reason.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class MFAOptionSelectionException : System.Exception
    {
        public MFAOptionSelectionException()
            : base("Failed to select MFA option.")
        {
        }
    }
}
