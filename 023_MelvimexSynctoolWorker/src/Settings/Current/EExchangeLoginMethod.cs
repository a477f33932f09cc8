/*
 * Selects how Exchange is signed in to: OnPremiseUser, O365MfaUser or O365Certificate.
 */
namespace Melvimex.Synctool.Worker.Settings.Current
{
    public enum EExchangeLoginMethod
    {
        OnPremiseUser,
        O365MfaUser,
        O365Certificate
    }
}
