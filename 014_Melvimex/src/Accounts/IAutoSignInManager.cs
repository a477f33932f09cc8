/*
 * Tries an asynchronous automatic sign-in for an account and returns a bool result.
 */
using System.Threading.Tasks;

namespace Melvimex.Accounts
{
    public interface IAutoSignInManager
    {
        Task<bool> TryAutoSignIn(IAccount account, bool tryWithoutUserInteraction = false);
    }
}
