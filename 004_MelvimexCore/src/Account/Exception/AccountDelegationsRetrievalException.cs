/*
 * Exception raised when an account's delegations cannot be fetched or the delegation request
 * fails.
 */
using System.ComponentModel;

namespace Melvimex.Core.Account.Exception
{
    [Localizable(false)]
    public class AccountDelegationsRetrievalException : System.Exception
    {
        public AccountDelegationsRetrievalException()
            : base("Failed to retrieve delegations for account.")
        {
        }
    }
}
