/*
 * Shows the enabled accounts in a dialog, lets the user add an account or sign a disabled one back
 * in, and keeps the list in step with the account store. On first show it can sign out expired
 * primary sessions. It then fills Accounts with wrappers and opens a pending add-account picker.
 * Only after that, and only while the dialog is still open, does it start listening to the account
 * store. Each rebuild recomputes HasNoAccountYet and picks the two button texts. OnClosed detaches
 * both handlers and sets the closed flag that the first-show logic checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    ///     Interaction logic for AccountManagementDialog.xaml
    /// </summary>
    public partial class AccountManagementDialog : MelvimexDialogBase
    {
        /// <summary>
        /// Account handed in through SetCurrentAccount for the add-account picker; OnFirstShown
        /// opens the picker once with it and then sets it back to null.
        /// </summary>
        private IMelvimexAccount _addNewAccount;

        /// <summary>
        /// Set by OnClosed so that OnFirstShown, which can resume after its await and its modal
        /// picker, does not attach the store handler to a dialog that has already closed.
        /// </summary>
        private bool _isClosed;

        public ObservableCollection<MelvimexAccountWrapper> Accounts { get; }

        public NotifyWrapper<string> FirstAccountContent { get; }

        public NotifyWrapper<bool> HasNoAccountYet { get; }

        public bool IsFirstTime { get; }

        public NotifyWrapper<string> OtherAccountContent { get; }

        private static IOptionsMonitor<SystemConfiguration> SystemConfiguration => Common.MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>();

        public AccountManagementDialog(bool isFirstTime, Window replacement)
            : base(replacement)
        {
            Accounts = new ObservableCollection<MelvimexAccountWrapper>();
            // The handler is attached before HasNoAccountYet exists, but it only fires once
            // UpdateAccounts clears or adds items, which happens after construction.
            Accounts.CollectionChanged += OnAccountsCollectionChanged;

            // A failure while building the wrappers or the XAML is logged and swallowed, so the
            // dialog object still exists with whatever had been set up before the throw.
            try
            {
                HasNoAccountYet = new NotifyWrapper<bool>(Dispatcher);
                FirstAccountContent = new NotifyWrapper<string>(Dispatcher);
                OtherAccountContent = new NotifyWrapper<string>(Dispatcher);

                IsFirstTime = isFirstTime;

                InitializeComponent();
                InitBase();

            }
            catch (Exception ex)
            {
                Common.MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        public AccountManagementDialog(bool isFirstTime) : this(isFirstTime, null)
        {
        }

        public void SetCurrentAccount(IMelvimexAccount currentAccount, bool addNewAccount)
        {
            // Only an add-new request is kept; with addNewAccount false the call changes nothing
            // and an account stored earlier stays.
            if (addNewAccount)
                _addNewAccount = currentAccount;
        }

        #region Overrides of MelvimexWindowBase

        /// <summary>
        ///     See base.
        /// </summary>
        protected override async void OnFirstShown()
        {
            base.OnFirstShown();

            if (SystemConfiguration.CurrentValue.ValidateAccountSessionsOnAccountManagement)
            {
                // Detaching the store handler first means store changes made during validation
                // cause no rebuild; the single UpdateAccounts call below reflects their outcome.
                Common.MelvimexCore.Get<IAccountStore>().CollectionChanged -= OnAccountStoreCollectionChanged;
                await ValidateAccountSessions();
            }

            UpdateAccounts();

            // ShowDialog blocks until the picker closes, and clearing the field afterwards keeps
            // the picker from opening a second time.
            if (_addNewAccount != null)
            {
                AccountPickerDialog addAccountDialog = new(_addNewAccount) { Owner = this };
                addAccountDialog.ShowDialog();
                _addNewAccount = null;
            }

            // Subscribing last means only later store changes rebuild the list, through
            // OnAccountStoreCollectionChanged.
            if (!_isClosed)
                Common.MelvimexCore.Get<IAccountStore>().CollectionChanged += OnAccountStoreCollectionChanged;

        }

        /// <summary>
        ///     See base.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            _isClosed = true;
            Accounts.CollectionChanged -= OnAccountsCollectionChanged;
            Common.MelvimexCore.Get<IAccountStore>().CollectionChanged -= OnAccountStoreCollectionChanged;
        }

        private static async Task ValidateAccountSessions()
        {
            try
            {
                var primaryAccounts = Common.MelvimexCore.Get<AccountRepository>().GetPrimary().Cast<IMelvimexAccount>().ToList();
                // All primary accounts are checked concurrently; Task.WhenAll rethrows a failure
                // from any check, which is only logged at Debug level so that showing the dialog
                // carries on.
                await Task.WhenAll(primaryAccounts.Select(primaryAccount => Common.MelvimexCore.Get<ISessionManager>().SignOutIfExpired(primaryAccount)));
            }
            catch (Exception ex)
            {
                Common.MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Debug);
            }
        }

        #endregion

        private void Add_Account_Click(object sender, RoutedEventArgs e)
        {
            AccountPickerDialog addAccountDialog = new(null) { Owner = this };
            addAccountDialog.ShowDialog();
            UpdateAccounts();
        }

        private void Enable_Account_Button_Click(object sender, RoutedEventArgs e)
        {
            // Acts only for a Button bound to a wrapper whose account is not valid; clicks on
            // valid accounts do nothing.
            if (e.Source is Button button && button.DataContext is MelvimexAccountWrapper accountWrapper &&
                accountWrapper?.Item?.IsValidAccount == false)
            {
                try
                {
                    // The grid stays disabled while both calls run and is re-enabled in finally
                    // even if one throws; the explicit logout flag is cleared before the
                    // interactive sign-in starts.
                    AccountListGrid.IsEnabled = false;
                    Common.MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(accountWrapper?.Item, false);
                    Common.MelvimexCore.Get<ISessionManager>().SignInWithInteraction(accountWrapper.Item, true);
                }
                finally
                {
                    AccountListGrid.IsEnabled = true;
                }
            }
        }

        private void UpdateAccounts()
        {
            try
            {
                // Old wrappers are disposed before the list is cleared, since each rebuild creates
                // new ones for every account.
                foreach (MelvimexAccountWrapper account in Accounts)
                {
                    account.Dispose();
                }

                Accounts.Clear();
                IEnumerable<IMelvimexAccount> accounts =
                    Common.MelvimexCore.Get<AccountRepository>().GetEnabled().Cast<IMelvimexAccount>();

                // Ordering by HasDelegate puts false before true, then sorts by email text; for
                // example a non-delegate b@x comes before a delegate a@x.
                foreach (IMelvimexAccount melvimexAccount in accounts.OrderBy(a => a.HasDelegate).ThenBy(a => a.EmailAddress.Original))
                {
                    MelvimexAccountWrapper accountWrapper = new(melvimexAccount, Dispatcher);
                    Accounts.Add(accountWrapper);
                }

                // True when no account is valid, which includes an empty list.
                HasNoAccountYet.Value = !Accounts.Any(a => a.Item.IsValidAccount);

                // Exactly one invalid original account gives both texts the one-account message
                // formatted with its email; zero or two such accounts fall back to the generic
                // add-account and another-account texts.
                if (Accounts.Count(a => !a.Item.IsValidAccount && a.Item.IsOriginal) == 1)
                {
                    string content
                        = string.Format(Localization.Provider.ResourceProvider.GetString("melvimexAccountManagementOneAccount_Text"),
                                        Accounts.First(a => !a.Item.IsValidAccount && a.Item.IsOriginal).Item.EmailAddress.Original);
                    FirstAccountContent.Value = content;
                    OtherAccountContent.Value = content;
                }
                else
                {
                    FirstAccountContent.Value = Localization.Provider.ResourceProvider.GetString("melvimexAccountManagementAddAccount_Text");
                    OtherAccountContent.Value = Localization.Provider.ResourceProvider.GetString("melvimexAnotherAccountButton_Text");
                }
            }
            catch (Exception ex)
            {
                Common.MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        private void OnAccountsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasNoAccountYet.Value = !Accounts.Any(a => a.Item.IsValidAccount);
        }

        private void OnAccountStoreCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Store events are routed through RunOnDispatcherThread before UpdateAccounts touches
            // Accounts and the NotifyWrapper values bound to the view.
            RunOnDispatcherThread(UpdateAccounts);
        }
    }
}
