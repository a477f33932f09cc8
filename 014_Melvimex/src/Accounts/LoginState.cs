/*
 * Sign-in states of an account, from SSO and password challenges to LoggedIn, implicitly numbered
 * from zero in declaration order.
 */
namespace Melvimex.Accounts
{
    public enum LoginState
    {
        AuthenticateWithSSO,
        MustChangePassword,
        Requires2FASetup,
        Requires2FA,
        RequiresPassword,
        LoggedIn
    }
}
