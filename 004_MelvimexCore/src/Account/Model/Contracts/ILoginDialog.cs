using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Internal.Account.Model;

namespace Melvimex.Core.Account.Model.Contracts
{
    /// <summary>
    /// A login dialog that can be moved to another interaction stage for a given account.
    /// </summary>
    public interface ILoginDialog : IDialog
    {
        /// <summary>
        /// Switches the login state.
        /// </summary>
        /// <param name="account">The user account</param>
        /// <param name="accountLoginStage">The user login stage</param>
        Task SwitchLoginState(IAccount account, LoginInteractionStage accountLoginStage);
    }
}
