using System.Threading.Tasks;
using Melvimex.Accounts;

namespace Melvimex.Core.Message.Provider.Contracts
{
    /// <summary>
    /// Processes the selection of the signing order for securely sending mails.
    /// </summary>
    public interface ISigningOrderProcessor
    {
        /// <summary>
        /// Processes the selection of the signing order for securely sending mails.
        /// </summary>
        /// <param name="account">The account which contains the signing order choices.</param>
        Task Process(IAccount account, int inspectorSessionId);
    }
}
