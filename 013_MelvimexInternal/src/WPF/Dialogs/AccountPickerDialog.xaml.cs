/*
 * Lets the user pick an existing account or type a new email address, then starts sign-in for it.
 * The constructor fills Accounts from the account repository and seeds SelectedAccount. Leaving
 * the first tab resolves the choice through GetSelectedAccount and stores it in SelectedAccount.
 * It then calls LoginSelectedAccount, which uses SSO eligibility to decide whether to sign in and
 * whether to close. SelectedAccount, CustomAccount and CustomEmailAddress are the state that all
 * handlers share.
 */
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Mail;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Melvimex.Internal.Webapp;

namespace Melvimex.Internal.WPF.Dialogs
{
	/// <summary>
	/// Interaction logic for AccountPickerDialog.xaml
	/// </summary>
	public partial class AccountPickerDialog : MelvimexDialogBase {
		/// <summary>
		/// Values match Tabs indices 0, 1 and 2; Next_Click and Previous_Click step through them by
		/// one.
		/// </summary>
		private enum ETabs {
			AccountSelection,
			CreateOrLogin,
			Creation
		}

		public ObservableCollection<MelvimexAccountWrapper> Accounts { get; } = new ObservableCollection<MelvimexAccountWrapper>();
		public MelvimexAccountWrapper SelectedAccount { get; }

		public NotifyWrapper<bool> CustomAccount { get; }
		public NotifyWrapper<string> CustomEmailAddress { get; }

		public AccountPickerDialog(IMelvimexAccount currentAccount) {
			try {
				SelectedAccount = new MelvimexAccountWrapper( Dispatcher );
				CustomAccount = new NotifyWrapper<bool>( Dispatcher );
				CustomEmailAddress = new NotifyWrapper<string>( Dispatcher ) {
					AsyncErrorChecker = CheckEmailAddress,
					Value = " "
				};

				CustomEmailAddress.Value = string.Empty;
				if( currentAccount != null ) {
					// Any other IMelvimexAccount type casts to null, which leaves Item unset.
					SelectedAccount.Item = currentAccount as Account.Model.Account;
				}

				// This runs before InitializeComponent, which works because UpdateAccounts touches
				// Tabs only inside a queued dispatcher callback that runs later.
				SetAccounts();
				InitializeComponent();
				InitBase();
				// With no accounts, the toggle flips CustomAccount from false to true and focuses
				// the email box.
				if( !Accounts.Any() ) {
					EnterEmail_Click( null, null );
				}
			} catch( Exception ex ) {
				MelvimexCore.Get<ILogger>().LogException( ex, ELogLevel.Error, SelectedAccount?.Item );
			}
		}

		protected override void OnFirstShown() {
			base.OnFirstShown();
			// With the default arguments, sign-in happens only for SSO-eligible accounts and the
			// dialog never closes.
			LoginSelectedAccount();
		}

		private void LoginSelectedAccount( bool isUserOriginated = false, bool closeWhenDone = false ) {
			if( SelectedAccount.Item == null ) {
				return;
			}

			var logIn = SelectedAccount.Item.IsEligibleForSSO;
			if( isUserOriginated || logIn ) {
				if( isUserOriginated ) {
					MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus( SelectedAccount.Item, false );
				}

				MelvimexCore.Get<ISessionManager>().SignInWithInteraction( SelectedAccount.Item, isUserOriginated );
			}
			// Re-read after the sign-in call so that the close decision uses the current
			// eligibility.
			logIn = SelectedAccount.Item.IsEligibleForSSO;

			// A user-originated login closes only when the account is still not SSO-eligible, and
			// an automatic one only when it is. For example, Login_Click (true, true) on a
			// non-eligible account closes the dialog.
			var closeNonSso = isUserOriginated && !logIn && closeWhenDone;
			var closeOnSso = logIn && !isUserOriginated && closeWhenDone;
			if( closeNonSso || closeOnSso ) {
				Close();
			}
		}

		/// <summary>
		/// Check email address with local validation.
		/// </summary>
		private async Task<string> CheckEmailAddress( string email ) {
			// Returns a localized message for invalid input and null for a valid address.
			if( !GeneralUtils.IsValidEmailAddress( email ) ) {
				var r = await Task.FromResult( ResourceProvider.GetString( "a11y_enterValidEmailAddress_text" ) );
				return r;
			}
			return null;
		}

		#region Button click event handlers

		private void EnterEmail_Click( object sender, RoutedEventArgs e ) {
			CustomAccount.Value = !CustomAccount.Value;
			if( CustomAccount.Value ) {
				//Set the focus to email address field
				CustomEmailBox.Focus();
				FocusManager.SetFocusedElement( this, CustomEmailBox );
			}
		}

		private MelvimexAccountWrapper GetSelectedAccount() {
			if( !CustomAccount.Value ) {
				// Null when no wrapper is flagged IsSelected.
				return Accounts.FirstOrDefault( a => a.IsSelected );
			} else {
				var email = EmailAddress.CreateValid( CustomEmailAddress.Value );
				if( email == null ) {
					return null;
				}
				//Check if there is a similar email address to existing account
				var sameEmailAddress = Accounts.FirstOrDefault( a => a.Item.EmailAddress == email );
				if( sameEmailAddress != null ) {
					return sameEmailAddress;
				}
				//Create new account, it will add a default alias, too
				var account = MelvimexCore.Get<IAccountManager>().GetOrCreateAccount( email );
				// The new wrapper is not added to Accounts.
				return new MelvimexAccountWrapper( account as IMelvimexAccount, Dispatcher );
			}
		}

		private void Later_Click( object sender, RoutedEventArgs e ) {
			Close();
		}

		private void Login_Click( object sender, RoutedEventArgs e ) {
			MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus( SelectedAccount?.Item, false );
			LoginSelectedAccount( true, true);
		}

		private void Next_Click( object sender, RoutedEventArgs e ) {
			Tabs.SelectedIndex += 1;
		}

		private void Previous_Click( object sender, RoutedEventArgs e ) {
			Tabs.SelectedIndex -= 1;
		}

		private void SetAccounts() {
			var accounts = MelvimexCore.Get<AccountRepository>().GetPrimaryOriginalAndInvalid().Cast<IMelvimexAccount>();
			UpdateAccounts( accounts );
		}

		private void Open_Signup_In_Web_App_Click( object sender, RoutedEventArgs e ) {
			OpenSignUpInWebApp();
		}
		#endregion

		private void Tabs_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e ) {
			// open account page the moment its shown
			if( Tabs.SelectedIndex != (int)ETabs.AccountSelection ) {
				// Only indices 1 and 2 reach here. A resolved account replaces Item and gets an
				// automatic login that closes the dialog when the account is SSO-eligible.
				// Otherwise an earlier non-custom selection is retried without closing.
				var selectedAccount = GetSelectedAccount();
				if( selectedAccount != null ) {
					SelectedAccount.Item = selectedAccount.Item;
					LoginSelectedAccount( false, true );
				} else {
					if( SelectedAccount.HasValue && !CustomAccount.Value ) {
						LoginSelectedAccount( false );
					} 
				}

			}
			if( Tabs.SelectedIndex == (int)ETabs.Creation ) {
				// Reads SelectedAccount.Item.EmailAddress, so Item must be set by now.
				OpenSignUpInWebApp();
			}
		}

		private void OpenSignUpInWebApp() {
			MelvimexCore.Get<WebappLauncher>().OpenSignUp( SelectedAccount.Item.EmailAddress.Original );
		}

		private async Task UpdateAccounts( System.Collections.Generic.IEnumerable<IMelvimexAccount> accounts ) {
			// Null input keeps the current list.
			if( accounts == null ) {
				return;
			}
			foreach( var account in Accounts ) {
				// Old wrappers are disposed before they are dropped.
				account.Dispose();
			}
			Accounts.Clear();
			// Each OrderBy re-sorts the whole sequence, and LINQ sorting is stable, so the last
			// key decides and the earlier keys only break ties. The order is invalid accounts
			// first, then originals, then by address. For example, valid original a@x, invalid
			// non-original b@x and valid non-original c@x give b@x, a@x, c@x.
			foreach( var a in accounts.OrderBy( a => a.EmailAddress.Original ).OrderByDescending( a => a.IsOriginal ).OrderBy( a => a.IsValidAccount ) ) {
				Accounts.Add( new MelvimexAccountWrapper( a, Dispatcher ) );
			}

			// Preselection and the tab switch happen only when some account is invalid.
			var invalidAccount = Accounts.FirstOrDefault( a => !a.Item.IsValidAccount );
			if( invalidAccount != null ) {
				if( SelectedAccount.HasValue ) {
					var current = Accounts.FirstOrDefault( a => a.Item.EmailAddress == SelectedAccount.Item.EmailAddress );
					if( current != null ) {
						current.IsSelected = true;
					}
				} else {
					invalidAccount.IsSelected = true;
				}
				if( SelectedAccount.Item != null ) {
					// Setting the index fires Tabs_SelectionChanged, which resolves the selection
					// and tries to log in.
					Dispatcher.BeginInvoke( new Action( () => { // the dispatcher needs to be caught up to process the notify changes
						Tabs.SelectedIndex = (int)ETabs.CreateOrLogin;
					} ) ).Task.Forget();
				}
			}
		}
	}
}
