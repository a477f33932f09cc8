namespace Melvimex.Internal.Models
{
    public enum ConnectionStatus
    {
        /// <summary>
        /// InvalidAccount is member 0 and the default of an unset field.
        /// </summary>
        InvalidAccount,
        NotLoggedIn,
        IncompleteAccount,
        LoggedInDelegated,
        LoggedIn,
        IncompatibleAPI,

        /// <summary>
        /// Used when 2FA is requried. It is unknown if the user is sending delegated.
        /// </summary>
        MFARequired
    }
}
