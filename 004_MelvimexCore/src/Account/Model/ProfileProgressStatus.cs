#region

using Melvimex.Extensions;

#endregion

namespace Melvimex.Core.Account.Model
{
    /// <summary>
    ///     Defines the possible states of an account profile progress.
    /// </summary>
    public enum ProfileProgressStatus
    {
        /// <summary>
        ///     Complete .
        /// </summary>
        Complete,

        /// <summary>
        ///     Missing second authentication factor.
        /// </summary>
        MissingSecondAuthenticationFactor
    }
}
