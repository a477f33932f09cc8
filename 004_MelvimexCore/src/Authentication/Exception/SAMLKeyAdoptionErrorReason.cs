/*
 * Names why adopting a SAML key did not succeed; RequiresConfirmation is the default value.
 */
namespace Melvimex.Core.Authentication.Exception
{
    public enum SAMLKeyAdoptionErrorReason
    {
        RequiresConfirmation,
        Unknown
    }
}
