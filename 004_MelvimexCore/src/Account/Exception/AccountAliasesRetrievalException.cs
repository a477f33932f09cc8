/*
 * Exception raised when an account's alias list cannot be fetched or the alias request fails.
 */
using System.ComponentModel;

namespace Melvimex.Core.Account.Exception
{
    [Localizable(false)]
    public class AccountAliasesRetrievalException : System.Exception
    {
        public AccountAliasesRetrievalException()
            : base("Failed to retrieve aliases for account.")
        {
        }
    }
}
