#region


#endregion

namespace Melvimex.Core.Account.Exception
{
    /// <summary>
    ///     Defines the possible reasons for configuration saving failure.
    /// </summary>
    public enum AccountConfigurationSavingReason
    {
        /// <summary>
        ///     The unknown.
        /// </summary>
        Unknown,

        /// <summary>
        ///     The invalid account identifier.
        /// </summary>
        InvalidAccountId,

        /// <summary>
        ///     The file stream error
        /// </summary>
        FileStreamError
    }
}
