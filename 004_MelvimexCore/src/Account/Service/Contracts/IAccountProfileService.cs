#region

using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Core.Account.Model;

#endregion

namespace Melvimex.Core.Account.Service.Contracts
{
    /// <summary>
    ///     Provides an interface that needs to be implemented by a concrete account profile progress service.
    /// </summary>
    public interface IAccountProfileService
    {
        /// <summary>
        ///    Verifies the account profile progress.
        /// </summary>
        /// <param name="account">An instance of the <see cref="IAccount"/> class.</param>
        /// <returns>An instance of the <see cref="ProfileProgressVerification"/> class.</returns>
        Task<ProfileProgressVerification> VerifyProfileProgress(IAccount account);
    }
}
