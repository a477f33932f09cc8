namespace Melvimex.Accounts
{
    /// <summary>
    /// Interface for managing explicit logout for accounts.
    /// </summary>
    public interface IExplicitLogoutManager
    {
        /// <summary>
        /// Checks if an account has set the explicit logout status.
        /// </summary>
        bool HasExplicitlyLoggedOut(string emailAddress);

        /// <summary>
        /// Add or update the explicit logout status.
        /// </summary>
        void AddOrUpdateExplicitLogoutStatus(IAccount account, bool toggle);

        /// <summary>
        /// Removes the explicit logout status stored.
        /// </summary>
        void RemoveExplicitLogoutStatus(IAccount account);
    }
}
