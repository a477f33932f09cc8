using System.Threading.Tasks;

namespace Melvimex.Accounts
{
    /// <summary>
    /// isUserOriginated in Next defaults to false when not passed.
    /// </summary>
    public interface ILoginStateManager
    {
        /// <summary>
        /// Goes through the login flow until a sign in/sign out state is found
        /// </summary>
        Task<bool> Next(IAccount account, bool isUserOriginated = false);
    }
}
