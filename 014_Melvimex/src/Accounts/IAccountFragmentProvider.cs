/*
 * Builds an AccountFragment either from a stored user configuration or from an email address.
 */
using Melvimex.Configuration.UserConfiguration;

namespace Melvimex.Accounts
{
    public interface IAccountFragmentProvider
    {
        AccountFragment FromConfig(UserConfiguration userConfig);

        AccountFragment FromEmail(string email, bool isOriginal);
    }
}
