/*
 * Contract for code that applies an authentication confirmation to an account.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Core.Authentication.Model;

namespace Melvimex.Core.Account.Processor.Contracts
{
    public interface IAuthConfirmationAwareProcessor
    {
        Task Process(IAccount account, AuthConfirmation confirmation);
    }
}
