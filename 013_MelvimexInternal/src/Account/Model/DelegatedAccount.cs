/*
 * Account type for a mailbox reached through another account; the delegateAccountId argument is
 * passed unchanged to the base constructor.
 */
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Http;
using Melvimex.Mail;

namespace Melvimex.Internal.Account.Model;

public sealed class DelegatedAccount : Account
{
    public DelegatedAccount(EmailAddress emailAddress, bool isOriginal, string? accountId, Token refreshToken, UserConfiguration config, string delegateAccountId)
        : base(emailAddress, isOriginal, accountId, refreshToken, config, delegateAccountId)
    {
    }
}
