#region

using System.ComponentModel;

#endregion

namespace Melvimex.Core.Account.Exception
{
    /// <summary>
    ///     Describes an exception that is thrown if the account configuration cannot be loaded.
    /// </summary>
    [Localizable(false)]
    public class AccountConfigurationLoadingException : System.Exception
    {
        #region Constructors
        /// <summary>
        ///     Initializes a new instance of the <see cref="AccountConfigurationLoadingException" /> class.
        /// </summary>
        public AccountConfigurationLoadingException()
            : base($"Failed to load account config.")
        {
        }
        #endregion
    }
}
