/*
 * A single asynchronous step applied to an account; instances can be passed to
 * IAccountMultiProcessor.Register.
 */
using System.Threading.Tasks;

namespace Melvimex.Accounts
{
    public interface IAccountProcessor
    {
        Task Process(IAccount account);
    }
}
