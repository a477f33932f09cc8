using System.Threading.Tasks;

namespace Melvimex.Accounts
{
    public interface ISessionManager
    {
        /// <summary>
        /// Blocking counterpart of SignInWithInteractionAsync; both default isUserOriginated to
        /// false.
        /// </summary>
        bool SignInWithInteraction(IAccount account, bool isUserOriginated = false);

        Task<bool> SignInWithInteractionAsync(IAccount account, bool isUserOriginated = false);

        /// <returns>
        /// If the account does not require MFA it will call the AppBridge part signInWithoutInteraction(), otherwise it will throw an exception.
        /// If the account requires MFA use SignInWithInteraction.
        /// </returns>
        Task SignInWithoutInteraction(IAccount account);

        /// <returns>
        /// It will attempt a backend sign in logout and then it will try the following logout operations:
        /// 1. In desktop, it will make an AppBridge call boardcasting a list of delegates that needs to be invalidated.
        /// 2. It will clear all cookies.
        /// 3. BUG: It needs to close the webview BEFORE invalidating the account, because clearing the cookies recreates the webview.
        /// 4. It will destroy all tokens associated to the account, making it invalid.
        /// </returns>
        Task SignOut(IAccount account);

        /// <summary>
        /// Conditional form of SignOut, keyed on expiry.
        /// </summary>
        Task SignOutIfExpired(IAccount account);

        /// <summary>
        /// Distinct from SignOut, whose documented steps end by destroying the account's tokens.
        /// </summary>
        Task Close(IAccount account);
    }
}
