namespace Melvimex.Core.Account.Model
{
    /// <summary>
    /// Represents an instance of the <see cref="ProfileProgressVerification"/> class.
    /// </summary>
    public class ProfileProgressVerification
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileProgressVerification"/> class.
        /// </summary>
        /// <param name="status">An instance of the <see cref="ProfileProgressStatus"/> class.</param>
        public ProfileProgressVerification(ProfileProgressStatus status)
        {
            Status = status;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets the profile progress status.
        /// </summary>
        public ProfileProgressStatus Status { get; }
        #endregion Properties
    }
}
