/*
 * Account type for a mailbox used on its own: it has the same constructor arguments as the base,
 * with the delegate account id fixed to null.
 */
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Http;
using Melvimex.Mail;

namespace Melvimex.Internal.Account.Model;

public sealed class PrimaryAccount : Account
{
    public PrimaryAccount(EmailAddress emailAddress, bool isOriginal, string? accountId, Token refreshToken, UserConfiguration config)
        : base(emailAddress, isOriginal, accountId, refreshToken, config, null)
    {
    }
}
