/*
 * A user control for one account that turns button and hyperlink clicks into calls on services
 * looked up through MelvimexCore. Every handler runs its work inside CallWrapper.WrapCall and acts
 * on Account.Item, so each one depends on Account having been set. Sign-in and sign-out first
 * update the account's explicit logout status and then call the session manager. Removal clears
 * that status before removing the account.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class AccountItemControl : UserControl
    {
        /// <summary>
        /// Resolved once when the control is created and used only by the settings handler; the
        /// other handlers look up their service again on each click.
        /// </summary>
        protected readonly Common.Interfaces.IUIController _melvimexUIController = Common.MelvimexCore.Get<Common.Interfaces.IUIController>();


        public Wrappers.MelvimexAccountWrapper Account
        {
            get { return (Wrappers.MelvimexAccountWrapper)GetValue(AccountProperty); }
            set
            {
                SetValue(AccountProperty, value);
            }
        }
        /// <summary>
        /// The default metadata value is null, so Account stays null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty AccountProperty =
            DependencyProperty.Register("Account", typeof(Wrappers.MelvimexAccountWrapper), typeof(AccountItemControl), new PropertyMetadata(default));


        public AccountItemControl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // Account is read with ?. here because the constructor can fail before Account has
                // been assigned, and a null dereference would throw from inside the catch block.
                Common.MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(ex, Common.Types.ELogLevel.Error, Account?.Item);
            }
        }

        private void Account_Settings_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                _melvimexUIController.ShowUserSettingsDialog(Account.Item);
            });
        }


        private void EditProfile_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                Common.MelvimexCore.Get<Webapp.WebappLauncher>().OpenEditProfile(Account.Item);
            });
        }

        private void Login_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // The status is set to false before the interactive sign-in is started.
                Common.MelvimexCore.Get<Accounts.IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Account?.Item, false);
                Common.MelvimexCore.Get<Accounts.ISessionManager>().SignInWithInteraction(Account.Item, true); 
            });
        }

        private void Logout_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // The status is set to true before the session is signed out.
                Common.MelvimexCore.Get<Accounts.IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(Account?.Item, true);
                Common.MelvimexCore.Get<Accounts.ISessionManager>().SignOut(Account.Item); 
            });
        }

        private void Remove_Button_Click(object sender, RoutedEventArgs e)
        {
            CallWrapper.WrapCall(() =>
            {
                // The logout status is removed while the account still exists, and only then is
                // the account itself removed.
                Common.MelvimexCore.Get<Accounts.IExplicitLogoutManager>().RemoveExplicitLogoutStatus(Account.Item);
                Common.MelvimexCore.Get<Accounts.IAccountManager>().Remove(Account.Item); 
            });
        }
    }
}
