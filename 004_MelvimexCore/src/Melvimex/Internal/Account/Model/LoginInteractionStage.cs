/*
 * Stages of the interactive login flow; Checking is the default (zero) value.
 */
namespace Melvimex.Internal.Account.Model
{
    public enum LoginInteractionStage
    {
        Checking,
        SSOFailed,
        PasswordChange,
        WaitForMFA,
        MFACode,
        Password,
        LoggedIn
    }
}
