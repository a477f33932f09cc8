namespace Melvimex.Accounts
{
    /// <summary>
    /// Operation modes of an account
    /// </summary>
    public enum AccountMode
    {
        /// <summary>
        /// None is 0, so an unassigned AccountMode field reads as None.
        /// </summary>
        None = 0,
        IMAP = 1,
        ExchangeCached = 2,
        ExchangeOnlineMode = 3
    }
}
