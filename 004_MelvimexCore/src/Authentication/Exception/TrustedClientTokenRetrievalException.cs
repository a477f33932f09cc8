/*
 * Thrown by TrustedClientService.RetrieveToken when the trusted-client POST returns no OK content.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class TrustedClientTokenRetrievalException : System.Exception
    {
        public TrustedClientTokenRetrievalException()
            : base("Failed to retrieve trusted client token.")
        {
        }
    }
}
