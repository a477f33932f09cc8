using System.Collections.Generic;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Internal.Network.Model;
using Melvimex.Common.Model;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Models;
using System.Collections.Specialized;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Turns one account's connection state into flags and a single Status for binding. Every flag
    /// is computed on read, and changes are announced all together.
    /// </summary>
    public class MelvimexConnectionStatus : NotifyImpl
    {
        /// <summary>
        /// ParseConnectionStatus raises changes for exactly these names. A new derived property
        /// must be added here, or bindings to it will not refresh.
        /// </summary>
        private static readonly List<string> _properties = new List<string>()
        {
            nameof(Unreachable),
            nameof(NotLoggedIn),
            nameof(InvalidAccount),
            nameof(IncompatibleAPI),
            nameof(UnknownAccount),
            nameof(LoggedIn),
            nameof(IncompleteAccount),
            nameof(ReceiveOK),
            nameof(MFARequired),
            nameof(Status),
            nameof(LoginSequence)
        };

        IMelvimexAccount? _account = null;
        bool _initialized = false;

        /// <summary>
        /// Gets a value indicating whether this <see cref="MelvimexConnectionStatus"/> is logged in.
        /// </summary>
        /// <value>
        ///   <c>true</c> if logged in; otherwise, <c>false</c>.
        /// </value>
        public bool LoggedIn => _account?.ConnectionStatus == Models.ConnectionStatus.LoggedIn;

        /// <summary>
        /// Gets a value indicating whether [incompatible API].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [incompatible API]; otherwise, <c>false</c>.
        /// </value>
        public bool IncompatibleAPI => _account?.ConnectionStatus == Models.ConnectionStatus.IncompatibleAPI;

        /// <summary>
        /// Gets a value indicating whether [incomplete account].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [incomplete account]; otherwise, <c>false</c>.
        /// </value>
        public bool IncompleteAccount => _account?.ConnectionStatus == Models.ConnectionStatus.IncompleteAccount;

        /// <summary>
        /// True for the states the user resolves by signing in; Unreachable, IncompatibleAPI and
        /// LoggedIn are not among them.
        /// </summary>
        public bool LoginSequence => NotLoggedIn || MFARequired || UnknownAccount || InvalidAccount || IncompleteAccount;

        /// <summary>
        /// Gets a value indicating whether [mfa required].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [mfa required]; otherwise, <c>false</c>.
        /// </value>
        public bool MFARequired => _account?.ConnectionStatus == Models.ConnectionStatus.MFARequired;

        /// <summary>
        /// Gets a value indicating whether [invalid account].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [invalid account]; otherwise, <c>false</c>.
        /// </value>
        public bool InvalidAccount => _account?.ConnectionStatus == Models.ConnectionStatus.InvalidAccount;

        /// <summary>
        /// Gets a value indicating whether this <see cref="MelvimexConnectionStatus"/> is not logged in.
        /// </summary>
        /// <value>
        ///   <c>true</c> if not logged in; otherwise, <c>false</c>.
        /// </value>
        public bool NotLoggedIn => _account?.ConnectionStatus == Models.ConnectionStatus.NotLoggedIn;

        /// <summary>
        /// Gets a value indicating whether [receive ok].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [receive ok]; otherwise, <c>false</c>.
        /// </value>
        public bool ReceiveOK => _account?.IsLoggedIn == true;

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public EMelvimexConnectionStatus Status
        {
            get
            {
                // The order sets the priority. A lost network wins over every account state, and
                // LoggedIn is checked before the error states. Unreachable treats a missing
                // NetworkState as reachable. Disconnected, any unlisted ConnectionStatus, and no
                // account before SetAccount all fall through to NotLoggedIn.
                if (Unreachable)
                {
                    return EMelvimexConnectionStatus.Unreachable;
                }
                else if (LoggedIn)
                {
                    return EMelvimexConnectionStatus.LoggedIn;
                }
                else if (InvalidAccount)
                {
                    return EMelvimexConnectionStatus.InvalidAccount;
                }
                else if (IncompatibleAPI)
                {
                    return EMelvimexConnectionStatus.IncompatibleAPI;
                }
                else if (UnknownAccount)
                {
                    return EMelvimexConnectionStatus.UnknownAccount;
                }
                else if (IncompleteAccount)
                {
                    return EMelvimexConnectionStatus.IncompleteAccount;
                }
                else if (MFARequired)
                {
                    return EMelvimexConnectionStatus.MFARequired;
                }

                return EMelvimexConnectionStatus.NotLoggedIn;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [unknown account].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [unknown account]; otherwise, <c>false</c>.
        /// </value>
        public bool UnknownAccount => _initialized && _account == null;

        /// <summary>
        /// Gets a value indicating whether this <see cref="MelvimexConnectionStatus"/> is unreachable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if unreachable; otherwise, <c>false</c>.
        /// </value>
        public bool Unreachable => !(MelvimexCore.Get<NetworkState>()?.IsConnected ?? true);

        /// <summary>
        /// Initializes a new instance of the <see cref="MelvimexConnectionStatus"/> class.
        /// </summary>
        /// <param name="dispatcher">The dispatcher.</param>
        public MelvimexConnectionStatus(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public void ParseConnectionStatus()
        {
            OnPropertiesChanged(_properties);
        }

        public void SetAccount(IMelvimexAccount account)
        {
            // Setting the same account again returns here, so handlers are never attached twice.
            if (account == _account)
            {
                return;
            }

            // Detaches from the old account and the store before switching, so the old account's
            // events stop refreshing this instance.
            if (_account != null)
            {
                _account.PropertyChangedWeak -= Account_PropertyChanged;
                MelvimexCore.Get<IAccountStore>().CollectionChanged -= OnAccountStoreCollectionChanged;
            }

            _account = account;

            // The store is watched only while an account is set. Any add, remove or reset there
            // re-announces every flag.
            if (_account != null)
            {
                _account.PropertyChangedWeak += Account_PropertyChanged;
                MelvimexCore.Get<IAccountStore>().CollectionChanged += OnAccountStoreCollectionChanged;
            }

            // From here on, a null account reports UnknownAccount instead of NotLoggedIn.
            _initialized = true;
            ParseConnectionStatus();
        }

        private void Account_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only ConnectionStatus changes trigger a refresh.
            if (e.ChangedProperty == EPropertyChanged.ConnectionStatus)
            {
                ParseConnectionStatus();
            }
        }

        private void OnAccountStoreCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ParseConnectionStatus();
        }
    }
}
