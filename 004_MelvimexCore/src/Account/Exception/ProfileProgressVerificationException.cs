using System.ComponentModel;

namespace Melvimex.Core.Account.Exception
{
    /// <summary>
    ///     Describes an exception that is thrown if account profile progress validation has failed.
    /// </summary>
    [Localizable(false)]
    public class ProfileProgressVerificationException : System.Exception
    {
        #region Constructors
        /// <summary>
        ///     Initializes a new instance of the <see cref="ProfileProgressVerificationException" /> class.
        /// </summary>
        public ProfileProgressVerificationException()
            : base($"Failed to verify Account profile progress.")
        {
        }
        #endregion
    }
}
