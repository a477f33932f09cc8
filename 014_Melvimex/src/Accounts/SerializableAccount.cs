/*
 * Flat, settable snapshot of an account's identity and sign-in flags, copied at construction for
 * serialization.
 */
namespace Melvimex.Accounts
{
    using System.Collections.Generic;
    using System.Linq;

    public class SerializableAccount
    {
        public bool IsOriginal { get; set; }

        public string UserName { get; set; }

        public string EmailAddress { get; set; }

        public string AccountId { get; set; }

        public IEnumerable<string> Aliases { get; set; }

        public bool MustChangePassword { get; set; }

        public bool Requires2FASetup { get; set; }

        public bool Is2FASetupInProgress { get; set; }

        public bool Requires2FA { get; set; }

        public bool StaySignedIn { get; set; }

        public bool TrustDevice { get; set; }

        public bool ExpiredWarningShown { get; set; }

        public bool NeedsAdminExpirationUpdate { get; set; }

        public SerializableAccount(IAccount account)
        {
            IsOriginal = account.IsOriginal;
            // UserName and EmailAddress both take the original form of the address.
            UserName = account.EmailAddress.Original;
            EmailAddress = account.EmailAddress.Original;
            AccountId = account.AccountId;
            // Null when the account has no alias collection. Otherwise Select is deferred, so the
            // aliases are read from the account each time this sequence is enumerated rather than
            // copied here.
            Aliases = account.Aliases?.Select(a => a.Original);
            MustChangePassword = account.MustChangePassword;
            Requires2FASetup = account.Requires2FASetup;
            Is2FASetupInProgress = account.Is2FASetupInProgress;
            Requires2FA = account.Requires2FA;
            StaySignedIn = account.StaySignedIn;
            TrustDevice = account.TrustDevice;
            ExpiredWarningShown = account.ExpiredWarningShown;
            NeedsAdminExpirationUpdate = account.NeedsAdminExpirationUpdate;
        }
    }
}
