using System.Collections.Generic;

namespace Melvimex.Legacy
{
    /// <summary>
    /// Interface for re-use of Melvimex.Send.AccountUtils class functionality
    /// </summary>
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface IAccountUtilsFacade
    {
        /// <summary>
        /// Returns a mutable List of strings, not EmailAddress values.
        /// </summary>
        List<string> GetMailboxAddresses();
    }
}
