/*
 * Expiration methods starting at 1: Revoke is 1, Delete is 2, and 0 has no name.
 */
namespace Melvimex.Messages
{
    public enum ExpirationMethod
    {
        Revoke = 1,
        Delete,
    }
}
