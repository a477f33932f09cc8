using System.Threading.Tasks;
using Melvimex.Accounts;

namespace Melvimex.Legacy
{
    /// <summary>
    /// Interface for the <see cref="IAutoSignInManager"/> class functionality
    /// </summary>
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IAutoSignInManagerFacade
    {
        /// <summary>
        /// Same signature as IAutoSignInManager.TryAutoSignIn, including the false default.
        /// </summary>
        Task<bool> TryAutoSignIn(IAccount account, bool tryWithoutUserInteraction = false);
    }
}
