/*
 * Login dialog tab states for the checking, password, SSO and MFA stages.
 */
namespace Melvimex.Internal.WPF.Dialogs
{
  public enum ELoginTabSelection
  {
    Checking,
    
    //default login
    Password,
    PasswordChange,

    //sso
    SSO,
    SSOFailed,

    //mfa
    MFASelection,
    MFACode,
    WaitForMFA
  }
}
