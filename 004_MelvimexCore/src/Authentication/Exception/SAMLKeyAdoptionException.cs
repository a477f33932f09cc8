/*
 * Exception thrown by SSOService.AdoptSAMLKey for a non-OK response. Its read-only reason names
 * the kind of failure.
 */
namespace Melvimex.Core.Authentication.Exception
{
    public class SAMLKeyAdoptionException : System.Exception
    {
        public SAMLKeyAdoptionErrorReason Reason { get; }

        public SAMLKeyAdoptionException(SAMLKeyAdoptionErrorReason reason)
            : base($"SAML Key adoption failed. Reason: {reason}.")
        {
            Reason = reason;
        }
    }
}
