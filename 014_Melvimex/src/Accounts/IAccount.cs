/*
 * Declares the full account contract. It merges the non-PI view, token ownership, the legacy
 * facade and serialization, then adds identity, sign-in and 2FA flags, delegation, configuration
 * and tutorial members. ITokenOwner is inherited both directly and through INonPIAccount, and C#
 * merges the two, so AccessToken and RefreshToken exist only once. Many sign-in flags have
 * setters, so callers both read and update login progress through this type.
 */
using System.Collections.Generic;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Http;
using Melvimex.Internal.Models;
using Melvimex.Mail;

namespace Melvimex.Accounts
{
    // The interface acts as a facade for the Account object.
    public interface IAccount : INonPIAccount, ITokenOwner, IMelvimexAccountFacade, IAsSerializable
    {
        bool IsOriginal { get; }

        string Username { get; }

        bool IsLoggedIn { get; }

        bool HasDelegate { get; }

        bool IsDelegated { get; }

        bool IsEnabled { get; }

        bool IsValidAccount { get; }

        bool CanBeRemoved { get; }

        SSOState SsoState { get; set; }

        bool IsEligibleForSSO { get; }

        bool RequiresSSO { get; }

        bool MustChangePassword { get; set; }

        bool Requires2FASetup { get; set; }

        bool Is2FASetupInProgress { get; set; }

        bool Requires2FA { get; set; }

        bool StaySignedIn { get; set; }

        bool TrustDevice { get; set; }

        bool ExpiredWarningShown { get; set; }

        bool NeedsAdminExpirationUpdate { get; }

        EmailAddress EmailAddress { get; }

        HashSet<EmailAddress> Aliases { get; }

        ITokenStore TokenStore { get; }

        UserConfiguration Config { get; }

        LoginState LoginState { get; }

        ConnectionStatus ConnectionStatus { get; }

        bool HasProofOfDelivery { get; set; }

        bool Is2FAStateNotSet { get; }

        bool IsSyncingSentItems { get; set; }

        IAccount Delegate { get; set; }

        void CallOnPropertyChangedEventSyncing(SyncStatus status);

        /// <summary>
        /// The two ForEmailAddress overloads accept either a parsed EmailAddress or a raw string.
        /// </summary>
        bool ForEmailAddress(EmailAddress email);

        bool ForEmailAddress(string email);

        void UpdateAccountId(string accountId);

        void UpdateConnectionState();

        void Reset2FASetupState();

        void SetSyncItemsDelay();

        void TutorialCheck(Tutorials tutorial);

        void TutorialShown(Tutorials tutorial, bool showLater, bool applyToAll = false);

        void MarkAsRemoved();

        /// <summary>
        /// Returns object, so callers must cast the result to the validator type they expect.
        /// </summary>
        object GetPhoneValidator();
    }
}
