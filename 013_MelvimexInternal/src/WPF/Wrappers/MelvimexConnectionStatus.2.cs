/*
 * Turns one account's ConnectionStatus and the global network state into boolean flags and a
 * single EMelvimexConnectionStatus for binding. SetAccount swaps the subscriptions to the
 * account's weak property-changed event and the account store's CollectionChanged event, then
 * raises every property. Later connection-status changes and any store change raise the whole set
 * again through ParseConnectionStatus. Every value is computed when read, so raising the names is
 * all that a refresh does.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Network.Model;

namespace Melvimex.Internal.WPF.Wrappers;

public class MelvimexConnectionStatus : NotifyImpl
{
    /// <summary>
    /// Names of every computed property; they are raised together because all derive from the same
    /// account and network state.
    /// </summary>
    private static readonly List<string> _properties = new List<string>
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

    public bool LoggedIn => _account?.ConnectionStatus == ConnectionStatus.Connected;

    public bool IncompatibleAPI => _account?.ConnectionStatus == ConnectionStatus.IncompatibleAPI;

    public bool IncompleteAccount => _account?.ConnectionStatus == ConnectionStatus.Incomplete;

    /// <summary>
    /// IncompatibleAPI and Connected do not count as part of the login sequence.
    /// </summary>
    public bool LoginSequence => NotLoggedIn || MFARequired || UnknownAccount || InvalidAccount || IncompleteAccount;

    public bool MFARequired => _account?.ConnectionStatus == ConnectionStatus.MFARequired;

    public bool InvalidAccount => _account?.ConnectionStatus == ConnectionStatus.InvalidAccount;

    public bool NotLoggedIn => _account?.ConnectionStatus == ConnectionStatus.NotLoggedIn;

    /// <summary>
    /// Taken from IsLoggedIn rather than ConnectionStatus; false when there is no account.
    /// </summary>
    public bool ReceiveOK => _account?.IsLoggedIn ?? false;

    public EMelvimexConnectionStatus Status
    {
        // Checks run in priority order: with the network down and the account Connected, the
        // result is Unreachable. Statuses not listed, and the state before any account is set,
        // fall through to NotLoggedIn.
        get
        {
            if (Unreachable)
                return EMelvimexConnectionStatus.Unreachable;

            if (LoggedIn)
                return EMelvimexConnectionStatus.LoggedIn;

            if (InvalidAccount)
                return EMelvimexConnectionStatus.InvalidAccount;

            if (IncompatibleAPI)
                return EMelvimexConnectionStatus.IncompatibleAPI;

            if (UnknownAccount)
                return EMelvimexConnectionStatus.UnknownAccount;

            if (IncompleteAccount)
                return EMelvimexConnectionStatus.IncompleteAccount;

            if (MFARequired)
                return EMelvimexConnectionStatus.MFARequired;

            return EMelvimexConnectionStatus.NotLoggedIn;
        }
    }

    /// <summary>
    /// True only after SetAccount has stored a null account following a non-null one.
    /// </summary>
    public bool UnknownAccount => _initialized && _account == null;

    /// <summary>
    /// When no NetworkState is registered, the network counts as reachable.
    /// </summary>
    public bool Unreachable => !(MelvimexCore.Get<NetworkState>()?.IsConnected ?? true);

    private IMelvimexAccount _account;
    private bool _initialized;

    public MelvimexConnectionStatus(Dispatcher dispatcher) : base(dispatcher)
    {
    }

    public void ParseConnectionStatus()
    {
        OnPropertiesChanged(_properties);
    }

    public void SetAccount(IMelvimexAccount account)
    {
        // The same instance causes no resubscription and no notification; a first call with null
        // also returns here, so _initialized stays false.
        if (account == _account)
            return;

        if (_account != null)
        {
            // Unsubscribing first stops events from the previous account from refreshing this
            // status.
            _account.PropertyChangedWeak -= Account_PropertyChanged;

            MelvimexCore.Get<IAccountStore>().CollectionChanged -= OnAccountStoreCollectionChanged;
        }

        _account = account;

        if (_account != null)
        {
            _account.PropertyChangedWeak += Account_PropertyChanged;

            // The store subscription exists only while an account is set.
            MelvimexCore.Get<IAccountStore>().CollectionChanged += OnAccountStoreCollectionChanged;
        }

        _initialized = true;

        ParseConnectionStatus();
    }

    private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.ChangedProperty == EPropertyChanged.ConnectionStatus)
            ParseConnectionStatus();
    }

    /// <summary>
    /// Any store change raises every property, whichever accounts it touched.
    /// </summary>
    private void OnAccountStoreCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        ParseConnectionStatus();
    }
}
