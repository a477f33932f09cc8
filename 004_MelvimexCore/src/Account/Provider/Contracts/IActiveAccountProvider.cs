/*
 * Declares how callers find the account behind an inspector session.
 */
using Melvimex.Accounts;

namespace Melvimex.Core.Account.Provider.Contracts
{
    public interface IActiveAccountProvider
    {
        IAccount ByInspectorSessionId(int id);
    }
}
