/*
 * Accepts IAccountProcessor registrations and offers an asynchronous Process with the same
 * signature as a single processor.
 */
using System.Threading.Tasks;

namespace Melvimex.Accounts
{
    public interface IAccountMultiProcessor
    {
        void Register(IAccountProcessor processor);

        Task Process(IAccount account);
    }
}
