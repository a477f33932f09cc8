using System.Collections.Generic;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Http;
using Melvimex.Mail;

namespace Melvimex.Accounts
{
    /// <summary>
    /// Account data with a refresh token. IAccountManager.Create and IMelvimexAccountFactory.Make
    /// build an IAccount from it.
    /// </summary>
    public interface IAccountFragment
    {
        string AccountId { get; }

        bool IsOriginal { get; }

        string DelegateAccountId { get; }

        EmailAddress EmailAddress { get; }

        Token RefreshToken { get; }

        UserConfiguration Config { get; }

        ICollection<string> Aliases { get; }

        bool IsDelegated { get; }
    }
}
