/*
 * Shows a WPF dialog where the user reviews and adjusts access-rights settings for the recipients
 * of an Outlook email message. The constructor subscribes weakly to the message's property
 * changes. It then wraps each recipient and splits the wrappers into verified and unverified
 * lists, recomputing the Unsecure and Invalid flags each time. When the message reports that its
 * recipients changed, the lists are rebuilt and each wrapper's starting SecurityIndex is written
 * back, which also happens when the dialog is first shown. The primary button offers to copy
 * changed SMS numbers and passwords back to the contacts before closing. Closing revalidates the
 * envelope, unsubscribes and disposes the wrappers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Recipients;

namespace Melvimex.Internal.WPF.Dialogs
{
	/// <summary>
	/// Interaction logic for AccessRightsSettingsDialog.xaml
	/// </summary>
	public partial class AccessRightsSettingsDialog : MelvimexDialogBase
	{
		private readonly IMelvimexMessageOutlookEmail _message;
		private readonly ObservableCollection<MelvimexRecipientWrapper> _recipients;


		public NotifyWrapper<int> CommonIndex { get; }

		public NotifyWrapper<string> DefaultAccessCode { get; }

		public string DefaultNotificationLanguage
		{
			// Falls back to "nl" when the message, its account or its profile is null.
			get => _message?.Account?.Profile == null ? "nl" : _message.Account.Profile.Language;
		}

		public bool ForceValid { get; }
		public NotifyWrapper<bool> Invalid { get; }
		public NotifyWrapper<int> RecipientCount { get; }
		/// <summary>
		/// Registered as a dependency property so that setting IsRefreshButtonVisible raises change
		/// notification for bindings.
		/// </summary>
		public static readonly DependencyProperty IsRefreshButtonVisibleProperty = DependencyProperty.Register("IsRefreshButtonVisible", typeof(bool), typeof(AccessRightsSettingsDialog));
		public bool IsRefreshButtonVisible { get => (bool)GetValue(IsRefreshButtonVisibleProperty); set => SetValue(IsRefreshButtonVisibleProperty, value); }
		public NotifyWrapper<bool> Unsecure { get; }
		public ObservableCollection<MelvimexRecipientWrapper> UnverifiedRecipients { get; }
		public ObservableCollection<MelvimexRecipientWrapper> VerifiedRecipients { get; }
		public NotifyWrapper<IMelvimexMessageOutlookEmail> WrappedMessage { get; }
		/// <summary>
		/// Pairs each wrapper with the SecurityIndex it had right after SetRecipients created it.
		/// OnFirstShown and the RecipientsChanged branch write these values back.
		/// </summary>
		private List<Tuple<MelvimexRecipientWrapper, int>> _startingRecipientSecurityIndex = new List<Tuple<MelvimexRecipientWrapper, int>>();
		
		public AccessRightsSettingsDialog(IMelvimexMessageOutlookEmail message, bool forceValid = false)
		{
			// Any exception during setup is logged and swallowed, so members assigned after the
			// failing line stay null.
			try
			{
				_message = message;
				// Weak subscription, removed again in the Closed handler.
				_message.PropertyChangedWeak += Message_PropertyChanged;
				WrappedMessage = new NotifyWrapper<IMelvimexMessageOutlookEmail>(Dispatcher)
				{
					Value = _message
				};
				_recipients = new ObservableCollection<MelvimexRecipientWrapper>();
				UnverifiedRecipients = new ObservableCollection<MelvimexRecipientWrapper>();
				VerifiedRecipients = new ObservableCollection<MelvimexRecipientWrapper>();
				CommonIndex = new NotifyWrapper<int>(Dispatcher);
				DefaultAccessCode = new NotifyWrapper<string>(Dispatcher);
				DefaultAccessCode.PropertyChanged += DefaultAccessCode_PropertyChanged;
				Invalid = new NotifyWrapper<bool>(Dispatcher);
				Unsecure = new NotifyWrapper<bool>(Dispatcher);
				RecipientCount = new NotifyWrapper<int>(Dispatcher);
				ForceValid = forceValid;
				// The wrappers above are created before InitializeComponent, so they already exist
				// when the XAML is loaded.
				InitializeComponent();
				InitBase();
				Closed += AccessRightsSettingsDialog_Closed;
				Loaded += OnComponentLoad;
				// SetRecipients uses _message and all the collections, so it must run after they
				// are assigned.
				SetRecipients(message.Recipients.Recipients);
			}
			catch (Exception ex)
			{
				MelvimexCore.Get<ILogger>().LogException(ex);
			}
		}
		protected override void OnFirstShown()
		{
			base.OnFirstShown();

			// Restores each wrapper's SecurityIndex to the value captured when the wrappers were
			// built.
			_startingRecipientSecurityIndex
				.Map(t => t.Item1.SecurityIndex = t.Item2);
		}

		private void AccessRightsSettingsDialog_Closed(object sender, EventArgs e)
		{
			try
			{
				if (_message != null)
				{
					// The envelope is revalidated even when the dialog is closed without the
					// primary button.
					_message.Validation.RevalidateEnvelope();

					_message.PropertyChangedWeak -= Message_PropertyChanged;

					// The verified and unverified lists hold the same wrapper instances as
					// _recipients.
					_recipients.Map(r => r.Dispose());
					_recipients.Clear();

					UnverifiedRecipients.Map(r => r.Dispose());
					UnverifiedRecipients.Clear();

					VerifiedRecipients.Map(r => r.Dispose());
					VerifiedRecipients.Clear();
				}
			}
			catch (Exception ex)
			{
				MelvimexCore.Get<ILogger>().LogException(ex);
			}
		}

		private async Task AskToUpdateAccessCode(MelvimexRecipientWrapper recipient)
		{
			MelvimexRecipient zr = recipient.Item;

			// A blocking Yes/No box whose text is built from the contact's address, its stored
			// access code and the recipient's new code; only Yes triggers the update.
			bool result = System.Windows.Forms.MessageBox.Show(
				string.Format(ResourceProvider.GetString("melvimexUpdateContactAccessCode_Caption"), zr.Contact.EmailAddress.Original, zr.Contact.AccessCode, zr.AccessCode),
				ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
				MessageBoxButtons.YesNo
			) == System.Windows.Forms.DialogResult.Yes;

			// Only the last argument carries a value, the new access code; the other three are
			// passed as empty strings.
			if (result)
				await recipient.Item.Contact
					.UpdateContact2FADetailsAsync("", "", "", recipient.Item.AccessCode);
		}

		private async Task AskToUpdatePhoneNumber(MelvimexRecipientWrapper recipient)
		{
			MelvimexRecipient zr = recipient.Item;

			bool result = System.Windows.Forms.MessageBox.Show(
				string.Format(ResourceProvider.GetString("melvimexUpdateContactPhone_Caption"), zr.Contact.EmailAddress.Original, 
				zr.Contact.PhoneNumberMasked, zr.AccessPhoneNumber), ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"), MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
			
			if (result)
				await recipient.Item.Contact
					.UpdateContact2FADetailsAsync("", "", recipient.Item.AccessPhoneNumber, "");
		}

		private void DefaultAccessCode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Three outcomes: a valid code clears errors, a blank value gets the message keyed
			// melvimexAccessRightInvalidPhone_Text, and anything else gets the invalid access code
			// message.
			if (MelvimexRecipient.ValidAccessCodeCheck(DefaultAccessCode.Value))
				DefaultAccessCode.ClearErrors();
			else if (string.IsNullOrWhiteSpace(DefaultAccessCode.Value))
				DefaultAccessCode.SetErrors(new List<string>() { ResourceProvider.GetString("melvimexAccessRightInvalidPhone_Text") });
			else
				DefaultAccessCode.SetErrors(new List<string>() { ResourceProvider.GetString("melvimexAccessRightInvalidAccessCode_Text") });
		}

		private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A Recipients change only refreshes the flags, while RecipientsChanged rebuilds every
			// list.
			if (e.ChangedProperty == EPropertyChanged.Recipients)
			{
				Unsecure.Value = RecipientsAreUnsecure();
				Invalid.Value = !_message.ValidSecuritySettings();
			}
			else if (e.ChangedProperty == EPropertyChanged.MelvimexRecipients_RecipientsChanged)
			{
				SetRecipients(_message.Recipients.Recipients);
				
				_startingRecipientSecurityIndex
					.Map(t => t.Item1.SecurityIndex = t.Item2);
			}
		}

		private bool RecipientsAreUnsecure()
		{
			// An empty collection passes both All checks, so it counts as not unsecure. With one
			// recipient lacking an access right and another with a single Email verification,
			// neither check holds and the result is true.
			if (_recipients.All(r => r.Item?.AccessRightNotNone ?? false))
				return false;
			if (_recipients.All(r => r.Item?.Verifications.Count == 1 && r.Item.Verifications.FirstOrDefault().VerificationType == Communication.Api.Models.EVerificationType.Email))
				return false;
			return true;
		}

		private void SetRecipients(IEnumerable<Models.Interfaces.IMelvimexRecipient> recipients)
		{
			_recipients.Map(r => r.Dispose());

			_recipients.Clear();
			VerifiedRecipients.Clear();
			UnverifiedRecipients.Clear();

			// Ordering by a bool puts false first, so recipients whose first contact verification
			// is None go last; ties sort by canonical address, ignoring case. ToList builds each
			// wrapper once, so all three collections share the same instances.
			IEnumerable<MelvimexRecipientWrapper> sorted = recipients.OrderBy(r => ((r.Contact?.Verifications?.Any() == true) && r.Contact?.Verifications[0]?.VerificationType == Communication.Api.Models.EVerificationType.None)).ThenBy(r => r.Contact?.EmailAddress?.Canonical, StringComparer.OrdinalIgnoreCase).Select(r => new MelvimexRecipientWrapper(r, Dispatcher, this)).ToList();

			_startingRecipientSecurityIndex = sorted.Select(r => Tuple.Create(r, r.SecurityIndex)).ToList();

			sorted.Map(r => _recipients.Add(r));
			// A wrapper with null or empty Verifications lands in neither split list but still
			// counts in _recipients and RecipientCount.
			sorted.Where(r => r.Verifications?.Any() == true && r.Verifications[0]?.VerificationType == Communication.Api.Models.EVerificationType.None).Map(r => UnverifiedRecipients.Add(r));
			sorted.Where(r => r.Verifications?.Any() == true && r.Verifications[0]?.VerificationType != Communication.Api.Models.EVerificationType.None).Map(r => VerifiedRecipients.Add(r));

			Unsecure.Value = RecipientsAreUnsecure();
			Invalid.Value = !_message.ValidSecuritySettings();
			RecipientCount.Value = _recipients.Count;
		}

		private async void MelvimexDialogBase_PrimaryButtonClicked(object sender, EventArgs e)
		{
			// Offers an update only when the contact already has a phone number, the recipient's
			// access number is set and differs from it, the selected verification is an SMS that
			// needs user input, and the number is valid.
			await _recipients
				.Where(r => !string.IsNullOrWhiteSpace(r.Item.Contact.PhoneNumber) && !string.IsNullOrWhiteSpace(r.Item.AccessPhoneNumber) && r.Item.AccessPhoneNumber != r.Item.Contact.PhoneNumber && r.Item.SelectedVerification.VerificationType == Communication.Api.Models.EVerificationType.Sms && r.Item.SelectedVerification.RequiresUserInput && r.Item.ValidPhoneNumber == true)
				.MapAsync(AskToUpdatePhoneNumber);

			// The same rule for passwords: stored and new codes both set and different, Password
			// verification needing input, and a valid code.
			await _recipients
				.Where(r => !string.IsNullOrWhiteSpace(r.Item.Contact.AccessCode) && !string.IsNullOrWhiteSpace(r.Item.AccessCode) && r.Item.AccessCode != r.Item.Contact.AccessCode && r.Item.SelectedVerification.VerificationType == Communication.Api.Models.EVerificationType.Password && r.Item.SelectedVerification.RequiresUserInput && r.Item.ValidAccessCode)
				.MapAsync(AskToUpdateAccessCode);

			// Close runs only after both groups of prompts have been awaited.
			Close();
		}

		private void OnComponentLoad(object sender, RoutedEventArgs e)
		{
			UpdateRefreshButtonVisibility();
		}

		private void UpdateRefreshButtonVisibility()
		{
			// Visible when any contact has never loaded its verifications (Verifications is null).
			IsRefreshButtonVisible = _recipients.Any(r => r.Item.Contact.Verifications == null);
		}

		private void OnTryAgainButtonClick(object sender, RoutedEventArgs e)
		{
			// Calls Reload(true) only for contacts whose Verifications is still null, then
			// recomputes the button visibility.
			_recipients.Where(r => r.Item.Contact.Verifications == null).Map(r => r.Item.Contact.Reload(true));

			UpdateRefreshButtonVisibility();
		}
	}
}
