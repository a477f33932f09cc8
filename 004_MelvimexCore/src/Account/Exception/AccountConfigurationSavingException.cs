#region

using System.ComponentModel;

#endregion

namespace Melvimex.Core.Account.Exception
{
    /// <summary>
    ///     Describes an exception that is thrown if the account configuration saving has failed.
    /// </summary>
    [Localizable(false)]
    public class AccountConfigurationSavingException : System.Exception
    {
        #region Properties
        /// <summary>
        /// Settable after construction. The constructor value is also embedded in the message, so a
        /// later change is not reflected there.
        /// </summary>
        public AccountConfigurationSavingReason Reason { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        ///     Initializes a new instance of the <see cref="AccountConfigurationSavingException" /> class.
        /// </summary>
        /// <param name="reason">
        ///     A value describing the reason for the exception.
        /// </param>
        /// <param name="innerException">An instance of the <see cref="System.Exception.InnerException" /> class.</param>
        public AccountConfigurationSavingException(AccountConfigurationSavingReason reason, System.Exception innerException = null)
            : base($"Failed to save account config. Reason: {reason}.", innerException)
        {
            Reason = reason;
        }
        #endregion
    }
}
