/*
 * Names why retrieving a session failed; Unauthorized is the default (zero) value.
 */
namespace Melvimex.Core.Authentication.Exception
{
    public enum SessionRetrievalErrorReason
    {
        Unauthorized,
        Unknown
    }
}
