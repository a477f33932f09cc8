/*
 * Connection states, from LoggedIn through failure cases to MFA and the login sequence.
 */
namespace Melvimex.Internal.WPF.Wrappers
{
  public enum EMelvimexConnectionStatus
  {
    LoggedIn,
    Unreachable,
    NotLoggedIn,
    InvalidAccount,
    IncompatibleAPI,
    UnknownAccount,
    IncompleteAccount,
    MFARequired,
    LoginSequence
  }
}
