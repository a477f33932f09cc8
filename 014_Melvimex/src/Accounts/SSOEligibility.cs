namespace Melvimex.Accounts
{
    /// <summary>
    /// Defines if a user is eligible for authenticate using SSO.
    /// </summary>
    public enum SSOEligibility
    {
        /// <summary>
        /// The SSO support of the user is not known.
        /// </summary>
        Unknown,

        /// <summary>
        /// SSO login is possible.
        /// </summary>
        Eligible,

        /// <summary>
        /// SSO login is not possible.
        /// </summary>
        Ineligible,

        /// <summary>
        /// SSO is set for the user without asking the server (a delegated account).
        /// </summary>
        Mandatory
    }
}
