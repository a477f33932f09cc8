/*
 * Contract for signing an account in with a token, completing asynchronously.
 */
using Melvimex.Accounts;

namespace Melvimex.Core.Account.Service.Contracts
{
    public interface ITokenSignInService
    {
        System.Threading.Tasks.Task SignInWithToken(IAccount account);
    }
}
