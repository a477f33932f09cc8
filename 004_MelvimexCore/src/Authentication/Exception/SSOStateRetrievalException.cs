/*
 * Exception for a failed SSO state lookup, optionally wrapping the cause. SSOService.GetState
 * reports failures as ineligible instead of throwing it.
 */
using System.ComponentModel;

namespace Melvimex.Core.Authentication.Exception
{
    [Localizable(false)]
    public class SSOStateRetrievalException : System.Exception
    {
        public SSOStateRetrievalException(System.Exception innerException = null)
            : base("Failed to retrieve SSO state.", innerException)
        {
        }
    }
}
