/*
 * Displays one account, supplied through the bindable Account property, and turns its button and
 * hyperlink clicks into calls on services resolved from MelvimexCore. Every handler runs its work
 * inside CallWrapper.WrapCall and acts on Account.Item. Sign-in and sign-out first record the
 * account's explicit-logout flag, and removal clears that record before removing the account.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Internal.Webapp;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class AccountItemControl : UserControl
    {
        #region Properties

        public static readonly DependencyProperty AccountProperty = DependencyProperty.Register(nameof(Account), typeof(MelvimexAccountWrapper), typeof(AccountItemControl), new PropertyMetadata());

        public MelvimexAccountWrapper Account { get { return (MelvimexAccountWrapper)GetValue(AccountProperty); } set { SetValue(AccountProperty, value); } }

        /// <summary>
        /// Resolved once when the control instance is constructed, whereas the other handlers look
        /// up their services on each click.
        /// </summary>
        protected readonly IUIController _melvimexUIController = MelvimexCore.Get<IUIController>();

        #endregion

        #region Constructors

        public AccountItemControl()
        {
            try
            {
                this.InitializeComponent();
            }

            catch (Exception x)
            {
                // The null-conditional passes null when Account is still unset, so the logging
                // call cannot throw here.
                MelvimexCore.Get<ILogger>().LogException(x, ELogLevel.Error, Account?.Item);
            }
        }

        #endregion

        private void Account_Settings_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() => _melvimexUIController.ShowUserSettingsDialog(Account.Item));
        }

        private void EditProfile_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() => MelvimexCore.Get<WebappLauncher>().OpenEditProfile(Account.Item));
        }

        private void Login_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // The flag is set to false before the sign-in call, so it is already updated even
                // if signing in then fails.
                MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Account?.Item, false);
                MelvimexCore.Get<ISessionManager>().SignInWithInteraction(Account.Item, true);
            });
        }

        private void Logout_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // The flag is set to true before signing out, in the same order as the login
                // handler.
                MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Account?.Item, true);
                MelvimexCore.Get<ISessionManager>().SignOut(Account.Item);
            });
        }

        private void Remove_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // The logout record is removed while the account still exists, before the account
                // itself is removed.
                MelvimexCore.Get<IExplicitLogoutManager>().RemoveExplicitLogoutStatus(Account.Item);
                MelvimexCore.Get<IAccountManager>().Remove(Account.Item);
            });
        }
    }
}
