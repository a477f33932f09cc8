/*
 * Two outcomes of a trusted client check; Verified is zero and so the default value.
 */
namespace Melvimex.Core.Authentication.Model
{
    public enum TrustedClientStatus
    {
        Verified,
        Invalid
    }
}
