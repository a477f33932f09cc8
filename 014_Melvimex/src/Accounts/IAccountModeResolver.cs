/*
 * Resolves an AccountMode, either without arguments or for a given email address string.
 */
namespace Melvimex.Accounts
{
    public interface IAccountModeResolver
    {
        AccountMode Resolve();

        AccountMode Resolve(string emailAddress);
    }
}
