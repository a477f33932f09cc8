using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Configuration;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Media3D;

using Melvimex;
using Melvimex.Accounts;
using Melvimex.Collections;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Organization.Model.Contracts;
using Melvimex.Core.Time.Extensions;
using Melvimex.Http;
using Melvimex.Internal.Cache;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Interop;
using Melvimex.Localization;
using Melvimex.Mail;
using Melvimex.Security;



namespace Melvimex.Internal.Account.Model
{
    /// <summary>
    /// Representation of an account.
    /// </summary>
    public abstract class Account : Models.MelvimexBase, IMelvimexAccount
    {
        #region Fields

        /// <summary>
        /// This field is static, so a "later" click applies to every account in the process.
        /// Constructing any account clears it again, through the private constructor.
        /// </summary>
        private static DateTimeOffset? _laterClickedInSession;
        private readonly Models.Interfaces.IMelvimexAccountSettings _settings;
        private readonly ICollection<Tutorials> _tutorialsAlreadyShownInSession = new HashSet<Tutorials>();
        private readonly bool _creatingAccount = false;
        private Models.ConnectionStatus _connectionStatus;
        private IMelvimexAccount _delegate = null;
        private bool _removed = false;
        private Timer? _sentItemsSyncTimer;
        private bool _hasProofOfDelivery;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the address books for this account.
        /// </summary>
        public IMelvimexAddressBooks AddressBooks
        {
            get;
        }

        /// <summary>
        /// Gets the admin policy event handler in class.
        /// </summary>
        /// <value>The admin policy event handler in class.</value>
        public ICollection<string> AdminPolicyEventHandlerInClass { get; } = new List<string>();

        /// <summary>
        /// Gets the admin policy revoke handler for this account.
        /// </summary>
        /// <value>The admin policy revoke handler.</value>
        public IMelvimexAdminPolicyRevokeDelete AdminPolicyRevokeDelete
        {
            get;
        }

        /// <summary>
        /// Get the email addresses of this account's aliases.
        /// </summary>
        /// <value>The aliases.</value>
        public HashSet<EmailAddress> Aliases { get; } = new HashSet<EmailAddress>();

        /// <summary>
        /// Gets a value indicating whether this account can be removed.
        /// </summary>
        /// <value><c>true</c> if this instance can be removed; otherwise, <c>false</c>.</value>
        public bool CanBeRemoved => Config.CanBeRemoved;

        /// <summary>
        /// Gets the connected services for this account.
        /// </summary>
        public IMelvimexConnectedServices ConnectedServices
        {
            get;
        }

        /// <summary>
        /// Gets the connection status of this account.
        /// </summary>
        public Models.ConnectionStatus ConnectionStatus
        {
            get => _connectionStatus;
            private set 
            {
                // Both notifications are raised only on an actual change, so assigning the same
                // status again raises nothing.
                if (_connectionStatus != value)
                {
                    _connectionStatus = value;
                    OnPropertyChanged(EPropertyChanged.ConnectionStatus, value);
                    OnPropertyChanged(EPropertyChanged.AccountConnectionederror, value);
                }
            }
        }

        /// <summary>
        /// Gets the contact book for this account.
        /// </summary>
        public IMelvimexContactBook ContactBook
        {
            get;
        }

        /// <summary>
        /// Gets or sets the delegate for this account.
        /// </summary>
        /// <value>The delegate.</value>
        public IAccount Delegate
        {
            // Only an IMelvimexAccount is kept. Any other IAccount is stored as null, so
            // HasDelegate becomes false.
            get => _delegate;
            set
            {
                if (_delegate == value)
                {
                    return;
                }

                // Unsubscribing from the old delegate before the swap keeps a replaced delegate
                // from still raising events through this account.
                if (_delegate != null)
                {
                    _delegate.PropertyChanged -= Delegate_PropertyChanged;
                }

                _delegate = value as IMelvimexAccount;
                if (_delegate != null)
                {
                    _delegate.PropertyChanged += Delegate_PropertyChanged;
                }
                OnPropertyChanged(EPropertyChanged.Delegate);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has a delegate.
        /// </summary>
        /// <value><c>true</c> if this instance has a delegate; otherwise, <c>false</c>.</value>
        public bool HasDelegate => _delegate is not null;

        /// <summary>
        /// Gets a value indicating whether this instance has a delegate or a delegate-account.
        /// </summary>
        /// <value><c>true</c> if this instance has a delegate or a delegate-account; otherwise, <c>false</c>.</value>
        public bool IsDelegated => HasDelegate || !string.IsNullOrWhiteSpace(Config.DelegateAccountId);

        /// <summary>
        /// True if this Account is syncing with its sent items folder at the moment.
        /// </summary>
        /// <value><c>true</c> if this instance is syncing sent items; otherwise, <c>false</c>.</value>
        public bool IsSyncingSentItems { get; set; } = false;

        /// <summary>
        /// Gets the phone validation helper.
        /// </summary>
        public IMelvimexPhoneValidation PhoneValidation
        {
            get;
        }

        /// <summary>
        /// Gets the profile for this account.
        /// </summary>
        public IMelvimexProfile Profile { get; set; }

        /// <summary>
        /// Gets the settings for this account.
        /// </summary>
        public Models.Interfaces.IMelvimexAccountSettings Settings => (HasDelegate ? ((IMelvimexAccount)_delegate).Settings : _settings);

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        public Melvimex.Accounts.IMelvimexAccountSettings GetSettings()
        {
            return Settings;
        }

        [Obsolete("DO NOT USE! Only here for legacy reasons.")]
        public UserConfiguration GetUserConfiguration()
        {
            return Config;
        }

        public IMelvimexAdminPolicyRevokeHandlerHelper MelvimexEventHandlerHelper { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is the original account.
        /// </summary>
        /// <value><c>true</c> if this instance is original; otherwise, <c>false</c>.</value>
        public bool IsOriginal
        {
            get;
        }

        /// <summary>
        /// Gets the email address.
        /// </summary>
        /// <value>The email address.</value>
        public EmailAddress EmailAddress
        {
            get;
        }

        /// <summary>
        /// An alias for <see cref="EmailAddress"/>.
        /// </summary>
        public string Username => EmailAddress.Original;

        /// <summary>
        /// The ID used by the back-end servers to identify the account.
        /// </summary>
        /// <value>The account identifier.</value>
        public string AccountId
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [must change password].
        /// </summary>
        public bool MustChangePassword
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether this account is eligible for SSO.
        /// </summary>
        public bool IsEligibleForSSO => SsoState.Eligibility == SSOEligibility.Eligible || SsoState.Eligibility == SSOEligibility.Unknown;

        /// <summary>
        /// Gets a value indicating whether this instance requires SSO.
        /// </summary>
        public bool RequiresSSO => SsoState.IsRequired;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Account"/> requires setup of 2FA.
        /// </summary>
        public bool Requires2FASetup
        {
            get;
            set;
        }

        public bool Is2FASetupInProgress
        {
            get; 
            set;
        } = false;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Account"/> requires 2FA to log in.
        /// </summary>
        public bool Requires2FA
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether an expiration warning for this account has been shown.
        /// </summary>
        public bool ExpiredWarningShown
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether to stay sign in.
        /// </summary>
        public bool StaySignedIn
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Gets a value indicating whether to remember this device.
        /// </summary>
        public bool TrustDevice
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Gets or sets the SSO state.
        /// </summary>
        /// <value>The SSO state.</value>
        public SSOState SsoState
        {
            get;
            set;
        } = new SSOState();

        /// <summary>
        /// Gets a value indicating whether this account needs updating its expiration from the admin policy.
        /// </summary>
        public bool NeedsAdminExpirationUpdate { get; private set; } = true;

        /// <summary>
        /// Gets the account mode.
        /// </summary>
        public AccountMode AccountMode => _melvimexPluginCaller.GetAccountMode(EmailAddress.Canonical);

        /// <summary>
        /// Gets the token store for this instance.
        /// </summary>
        public ITokenStore TokenStore
        {
            get;
        }

        /// <summary>
        /// Gets the access token.
        /// </summary>
        public Token AccessToken => TokenStore.AccessToken;

        /// <summary>
        /// Gets the refresh token.
        /// </summary>
        public Token RefreshToken => TokenStore.RefreshToken;

        /// <summary>
        /// Gets the user configuration for this account.
        /// </summary>
        public UserConfiguration Config { get; }

        public LoginState LoginState
        {
            get => GetLoginState();
        }

        public bool HasProofOfDelivery
        {
            // A delegated account reports the delegate's proof-of-delivery value, and the setter
            // then only changes the local value.
            get { return (HasDelegate) ? Delegate.HasProofOfDelivery : _hasProofOfDelivery; }
            set { _hasProofOfDelivery = value; }
        }
            
        /// <summary>
        /// An account with no backend id still counts as valid when SSO accounts are auto-enabled
        /// system-wide and eligibility is Eligible or still Unknown.
        /// </summary>
        public bool IsValidAccount => 
            AccountId != null ||
            (SystemConfigurationFacade.CurrentValue.AutoEnableSsoAccounts && IsEligibleForSSO);

        /// <summary>
        /// Any blocking condition (password change, SSO without tokens, 2FA login or setup, a
        /// missing access or refresh token, or delegation) hands the answer to the delegate. A
        /// delegated account whose delegate object is not set, because only a delegate account id
        /// is configured, therefore always reports not logged in.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                if (MustChangePassword ||
                    (RequiresSSO && !AccessToken.HasValue && !RefreshToken.HasValue)|| 
                    Requires2FA || 
                    Requires2FASetup || 
                    !AccessToken.HasValue || 
                    !RefreshToken.HasValue ||
                    IsDelegated)
                {
                    // Comparing with true turns a missing delegate (null) into false.
                    return Delegate?.IsLoggedIn == true;
                }

                return true;
            }
        }

        public string Domain => EmailAddress.Domain;

        public bool IsEnabled => Config.IsEnabled;

        #endregion Properties

        #region Constructors

        protected Account(EmailAddress emailAddress, bool isOriginal, string accountId, Token refreshToken, UserConfiguration config, string delegateAccountId = null) : this()
        {
            EmailAddress = emailAddress;
            IsOriginal = isOriginal;
            AccountId = accountId;

            // The token store is created before the refresh token is set, and it receives this
            // account. Settings, profile and the other helpers below also take this account, so
            // they see a partly built instance.
            TokenStore = new TokenStore(this);
            TokenStore.SetRefreshToken(refreshToken);

            Config = config;
            // The delegate account id is always overwritten, including with null when none is
            // passed, so any value already present in the supplied configuration is discarded.
            Config.DelegateAccountId = delegateAccountId;

            Profile = new MelvimexProfile(this);
            Profile.PropertyChanged += Profile_PropertyChanged;

            ContactBook = new MelvimexContactBook(this);
            ContactBook.PropertyChanged += ContactBook_PropertyChanged;

            _settings = new MelvimexAccountSettings(this);
            PhoneValidation = new MelvimexPhoneValidation(this);

            AdminPolicyRevokeDelete = new MelvimexAdminPolicyRevokeDelete(this);
            AddressBooks = new MelvimexAddressBooks(this);
            ConnectedServices = new MelvimexConnectedServices(this);
        }

        /// <summary>
        /// This runs before every public construction through this(). It re-initialises the
        /// per-instance fields and also resets the shared "later" timestamp.
        /// </summary>
        private Account()
        {
            _laterClickedInSession = default(DateTimeOffset?);
            _tutorialsAlreadyShownInSession = new HashSet<Tutorials>();
            _creatingAccount = false;
            _delegate = null;
            _removed = false;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Changing the id raises both the id and key notifications and then recalculates the
        /// connection status, because validity depends on AccountId.
        /// </summary>
        public void UpdateAccountId(string accountId)
        {
            if (AccountId != accountId)
            {
                _melvimexLogReporter.LogMessage($"AccountId {AccountId} for account with email {EmailAddress.Canonical} is updated to {accountId}.", ELogLevel.Info);
                AccountId = accountId;
                OnPropertyChanged(EPropertyChanged.AccountId);
                OnPropertyChanged(EPropertyChanged.AccountKey);
                UpdateConnectionState();
            }
        }

        /// <summary>
        /// The order of the branches sets the priority. An invalid account is never shown as logged
        /// in, even if it holds tokens. SSO and password-change requirements win over 2FA setup,
        /// and 2FA setup wins over the 2FA login requirement.
        /// </summary>
        public void UpdateConnectionState()
        {
            if (!IsValidAccount)
            {
                ConnectionStatus = Models.ConnectionStatus.InvalidAccount;
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => ConnectionStatus: {ConnectionStatus} => AccountId: {AccountId}.", ELogLevel.Info);
            }
            else if (HasDelegate && _delegate.IsLoggedIn)
            {
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => HasDelegate && Delegate.IsLoggedIn", ELogLevel.Info);
                ConnectionStatus = Models.ConnectionStatus.LoggedIn;
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => ConnectionStatus: {ConnectionStatus} => AccountId: {AccountId}.", ELogLevel.Info);
            }
            else if (IsLoggedIn)
            {
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => IsLoggedIn", ELogLevel.Info);
                ConnectionStatus = Models.ConnectionStatus.LoggedIn;
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => ConnectionStatus: {ConnectionStatus} => AccountId: {AccountId}.", ELogLevel.Info);
            }
            else if (RequiresSSO || MustChangePassword)
            {
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => RequiresSSO || MustChangePassword", ELogLevel.Info);
                ConnectionStatus = Models.ConnectionStatus.NotLoggedIn;
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => ConnectionStatus: {ConnectionStatus} => AccountId: {AccountId}.", ELogLevel.Info);
            }
            else if (Requires2FASetup)
            {
                ConnectionStatus = Models.ConnectionStatus.MFARequired;
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => ConnectionStatus: {ConnectionStatus} => AccountId: {AccountId}.", ELogLevel.Info);
            }
            else if (Requires2FA)
            {
                ConnectionStatus = Models.ConnectionStatus.MFARequired;
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => ConnectionStatus: {ConnectionStatus} => AccountId: {AccountId}.", ELogLevel.Info);
            }
            else 
            {
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => Out of if", ELogLevel.Info);
                ConnectionStatus = Models.ConnectionStatus.NotLoggedIn;
                _melvimexLogReporter.LogMessage($"UpdateConnectionState => ConnectionStatus: {ConnectionStatus} => AccountId: {AccountId}.", ELogLevel.Info);
            }
        }

        public void CallOnPropertyChangedEventSyncing(SyncStatus status)
        {
            OnPropertyChanged(EPropertyChanged.SyncingChanged, status);
        }

        public override async Task Close()
        {
            // The settings are closed before the base class, and ReOpen also opens them first.
            if (_settings != null)
            {
                await _settings.Close();
            }
            await base.Close();
        }

        public override void ReOpen()
        {
            _settings.ReOpen();
            base.ReOpen();
        }

        public bool ForEmailAddress(EmailAddress email)
        {
            // A removed account never matches any address, including its own. Aliases are compared
            // as whole EmailAddress values.
            return !_removed && (EmailAddress == email || Aliases.Contains(email));
        }

        public bool ForEmailAddress(string email)
        {
            return ForEmailAddress(new EmailAddress(email));
        }

        public object GetPhoneValidator()
        {
            return PhoneValidation;
        }

        public async Task<IMelvimexIncomingConversation> GetConversation(string conversationId)
        {
            MelvimexIncomingConversation specificConversation = new MelvimexIncomingConversation(conversationId);
            // If the lookup fails or returns no OK content, the caller still gets a conversation
            // object built only from the requested id, never null.
            try
            {  
                var result = await MelvimexCore.Get<IApiService>().Request(apiClient => apiClient.Conversations.ConversationByUuid.Get(conversationId), this);
                if (result.HasOKContent())
                {
                    var incomingConversation = _melvimexMain.GetOrCreateIncomingConversation(result.ContentOK.Id, EmailAddress);
                    await incomingConversation.RetrieveConversationAsync(null, null);
                    specificConversation = incomingConversation as MelvimexIncomingConversation;
                }
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, account:this);
            }
            return specificConversation;
        }


        public async Task<IEnumerable<IMelvimexIncomingConversation>> GetUpdatedConversationsSyncSentItemsAsync(DateTime date, int offset, int limit, string filterLabel)
        {
            // The literal "Z" is appended to the formatted value as written; the date is not
            // converted to UTC here, so callers decide which clock the value is in.
            var dateString = date.ToString("yyyy-MM-ddTHH:mm:ssZ");
            var incomingList = new List<IMelvimexIncomingConversation>();
            try
            {
                // Results are requested newest first. Offset and limit are passed through
                // unchanged, so paging is the caller's job.
                var result = await MelvimexCore.Get<IApiService>().Request(apiClient => apiClient.Conversations.Get(dateString, Melvimex.Communication.Api.Models.EOrder.Desc, offset, limit,filterLabel, null), this);
                if (result.HasOKContent())
                {
                    foreach (var item in result.ContentOK.Items)
                    {
                        var incomingConversation = _melvimexMain.GetOrCreateIncomingConversationForSyncing(item.Id, EmailAddress);
                        await incomingConversation.RetrieveConversationAsync(null, null);
                        //A delay of 100ms between each conversation call to not spam the API
                        await Task.Delay(100);
                        incomingList.Add(incomingConversation);
                    }
                }
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, account:this);
            }
            return incomingList;
        }

        /// <summary>
        /// Regularly syncs sent items with backend based on account setting for 'Sync Sent Items' , Account is valid, and user is logged in.
        /// </summary>
        public void SetSyncItemsDelay()
        {
            try
            {
                if (IsValidAccount && IsLoggedIn)
                {
                    //determine to reset of create a regular timer depending on account settings for syncing
                    if(_sentItemsSyncTimer != null)
                    {
                       _sentItemsSyncTimer.Dispose();
                        _sentItemsSyncTimer = null;
                    }
                    if (_settings.SyncSentItemsThisAccount.Value)
                    {
                        if (SystemConfigurationFacade.CurrentValue.SyncSentItemsWithBackend)
                        {
                            // The first run comes after about 5 minutes and later runs use the
                            // configured interval, each randomised with a factor of 0.25 so that
                            // accounts do not all sync at the same moment.
                            _sentItemsSyncTimer = new Timer(SyncSentItemsTimerCallback, null, TimeSpan.FromMinutes(5).Randomize(0.25), Common.Resources.SentItemsSynchDelay.Randomize(0.25));
                        }
                        else
                        {
                            // When backend syncing is disabled system-wide, the account's own
                            // setting is switched off as well, so it stays off even after the
                            // system setting is turned back on.
                            _settings.SyncSentItemsThisAccount.Value = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, account: this);
            }

        }

        /// <summary>
        /// A tutorial is asked for at most once per session per account instance. The stored value
        /// is either "shown" (never show again) or a round-trip timestamp before which the tutorial
        /// stays hidden.
        /// </summary>
        public void TutorialCheck(Tutorials tutorial)
        {
            try
            {
                if (!_tutorialsAlreadyShownInSession.Contains(tutorial))
                {
                    // Nothing is recorded for the session while these conditions fail. The same
                    // tutorial can therefore be checked again later, once the account is logged in
                    // or the settings have loaded.
                    if (!SystemConfigurationFacade.CurrentValue.DoNotShowTutorials && IsValidAccount && !_creatingAccount && IsLoggedIn && Settings.TutorialsShown.Loaded)
                    {
                        bool showTutorial = true;
                        if (Settings.TutorialsShown.Value.ContainsKey(tutorial.ToString()))
                        {

                            var value = Settings.TutorialsShown.Value[tutorial.ToString()];
                            showTutorial = false;
                            if (value != "shown")
                            {
                                try
                                {
                                    // A value that does not parse as a date is treated as expired,
                                    // so the tutorial is shown again rather than being hidden for
                                    // good.
                                    var datetime = DateTime.Parse(value);
                                    if (datetime < DateTime.Now)
                                    {
                                        showTutorial = true;
                                    }
                                }
                                catch
                                {
                                    showTutorial = true;
                                }
                            }
                        }

                        // A "later" click on any tutorial holds back all tutorials until that time
                        // has passed.
                        if (showTutorial && (_laterClickedInSession == null || _laterClickedInSession < DateTimeOffset.Now))
                        {
                            // The next allowed time is stored before the wizard opens. For
                            // example, a showing at 09:00 stores 21:00 that day, so the tutorial
                            // is not offered again within 12 hours even if the wizard is left
                            // open.
                            Settings.TutorialsShown.Value[tutorial.ToString()] = (DateTime.Now + TimeSpan.FromHours(12)).ToString("o");
                            Settings.TutorialsShown.Default = false;
                            Settings.SaveSetting(Settings.TutorialsShown);
                            _tutorialsAlreadyShownInSession.Add(tutorial);
                            // If the wizard does not open, the tutorial is dropped from the
                            // session set so a later check in the same session can try again. The
                            // 12-hour timestamp already saved still applies.
                            if (!_melvimexUIController.ShowTutorialWizard(false, tutorial, false, this))
                            {
                                _tutorialsAlreadyShownInSession.Remove(tutorial);
                            }
                        }
                        else
                        {
                            // A tutorial that is suppressed is also marked for the session, so it
                            // is not re-evaluated until the next session.
                            _tutorialsAlreadyShownInSession.Add(tutorial);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, account: this);
            }



        }

        /// <summary>
        /// With applyToAll, every value of Tutorials receives the same result as the given
        /// tutorial.
        /// </summary>
        public void TutorialShown(Tutorials tutorial, bool showLater, bool applyToAll = false)
        {
            try
            {
                if (!SystemConfigurationFacade.CurrentValue.DoNotShowTutorials)
                {
                    var tutorialsToApply = new HashSet<Tutorials>() { tutorial };
                    if (applyToAll)
                    {
                        foreach (Tutorials t in Enum.GetValues(typeof(Tutorials)))
                        {
                            tutorialsToApply.Add(t);
                        }
                    }

                    foreach (Tutorials t in tutorialsToApply)
                    {
                        if (showLater)
                        {
                            // "Later" also sets the shared session hold, so all tutorials wait 12
                            // hours, not only the ones being applied.
                            _laterClickedInSession = DateTimeOffset.Now + TimeSpan.FromHours(12);
                            Settings.TutorialsShown.Value[t.ToString()] = (DateTime.Now + TimeSpan.FromHours(12)).ToString("o");
                        }
                        else
                        {
                            Settings.TutorialsShown.Value[t.ToString()] = "shown";
                        }

                    }
                    // Default is cleared so the changed dictionary is saved as a user value.
                    Settings.TutorialsShown.Default = false;
                    Settings.SaveSetting(Settings.TutorialsShown);
                }
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, account: this);
            }



        }

        /// <summary>
        /// Removal only hides the account from address matching. Timers, tokens and subscriptions
        /// are left as they are.
        /// </summary>
        public void MarkAsRemoved()
        {
            _removed = true;
        }

        /// <summary>
        /// Clears the 2FA setup flags.
        /// </summary>
        public void Reset2FASetupState()
        {
            Requires2FASetup = false;
            Is2FASetupInProgress = false;
        }

        /// <summary>
        /// Gets a value indicating whether neither 2FA login nor 2FA setup is required.
        /// </summary>
        public bool Is2FAStateNotSet => !Requires2FA && !Requires2FASetup;

        private void ContactBook_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.AccountContactBook, sender, e);
        }

        private void Delegate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.Delegate, sender, e);
        }

        private void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(EPropertyChanged.AccountProfile, sender, e);
        }

        /// <summary>
        /// The callback runs on a thread-pool thread. While the account is logged out, ticks are
        /// skipped but the timer keeps running.
        /// </summary>
        private void SyncSentItemsTimerCallback(object data)
        {
            if (IsLoggedIn)
            {
                // Calling SetSyncItemsDelay here disposes this timer. Because the setting or the
                // system flag is now off, no new timer is created, which stops further ticks.
                if (!SystemConfigurationFacade.CurrentValue.SyncSentItemsWithBackend || !_settings.SyncSentItemsThisAccount.Value) { SetSyncItemsDelay(); return; }
                _melvimexPluginCaller.SyncSentItemsWithMelvimex(this);
            }
        }

        /// <summary>
        /// The order here differs from UpdateConnectionState. SSO is checked before both 2FA
        /// states, and a password change is reported only when none of the others apply.
        /// </summary>
        private LoginState GetLoginState()
        {
            if (IsLoggedIn) return LoginState.LoggedIn;
            if (RequiresSSO) return LoginState.AuthenticateWithSSO;
            if (Requires2FA) return LoginState.Requires2FA;
            if (Requires2FASetup) return LoginState.Requires2FASetup;
            if (MustChangePassword) return LoginState.MustChangePassword;
            return LoginState.RequiresPassword;
        }

        #endregion Methods

        #region INonPIAccount Implementations

        /// <inheritdoc /> 
        public string GetAccountId() => AccountId;

        /// <inheritdoc /> 
        public HashSet<string> GetAliases() => Aliases.Select(alias => alias.Canonical).ToHashSet();

        /// <inheritdoc /> 
        public bool GetIsEnabled() => IsEnabled;

        /// <inheritdoc /> 
        public string GetRefreshTokenValue() => RefreshToken.Value;

        /// <inheritdoc /> 
        public bool GetIsLoggedIn() => IsLoggedIn;

        public object AsSerializable()
        {
            return new SerializableAccount(this);
        }

        #endregion
    }
}
