/*
 * Lists the reasons an authentication attempt can fail, covering password, IP, suspension,
 * attempts, connection, account name, tokens and authorization code; Unknown is the first member
 * and so the default (zero) value.
 */
namespace Melvimex.Core.Authentication.Exception
{
    public enum AuthenticationErrorReason
    {
        Unknown,
        WrongPassword,
        RestrictedIp,
        Suspended,
        TooManyAttempts,
        ConnectionProblem,
        WrongAccountName,
        InvalidAccessToken,
        InvalidRefreshToken,
        InvalidAuthorizationCode,
        Unauthorized
    }
}
