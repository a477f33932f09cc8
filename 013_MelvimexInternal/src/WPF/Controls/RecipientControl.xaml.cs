/*
 * Shows one recipient of a message and keeps its displayed fields in step with the recipient's
 * contact. Setting Recipient builds a fresh contact wrapper, or null, and assigns it to Contact.
 * Contact's change callback then moves the PropertyChanged subscription from the old contact item
 * to the new one and copies name, type and display name into NotifyWrapper values. Later contact
 * changes repeat that copy through OnUIThread. A notification-language label is shown only when
 * DisplayNotificationLanguage is on and the contact has no profile, and its text falls back to
 * DefaultNotificationLanguage for unrecognised codes. Mouse and key handlers open the contact
 * details dialog, toggle the validation grid or remove the recipient from its message.
 */
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Melvimex.Internal.WPF.Controls
{
	/// <summary>
	/// Interaction logic for RecipientControl.xaml
	/// </summary>
	public partial class RecipientControl : ContentHostedControl
	{
		/// <summary>
		/// Default for BoxHeight.
		/// </summary>
		private const double DEFAULT_BOX_SIZE 	= 26;
		/// <summary>
		/// Fixed icon size exposed through the read-only SizeOfImage.
		/// </summary>
		private const double DEFAULT_ICON_SIZE 	= 24;

		public static readonly DependencyProperty ShowMouseOverProperty =
			DependencyProperty.Register("ShowMouseOver", typeof(bool), typeof(RecipientControl), new PropertyMetadata(true));

		public static readonly DependencyProperty BoxHeightProperty =
			DependencyProperty.Register("BoxHeight", typeof(double), typeof(RecipientControl), new PropertyMetadata(DEFAULT_BOX_SIZE));

		public static readonly DependencyProperty ShowBorderProperty =
			DependencyProperty.Register("ShowBorder", typeof(bool), typeof(RecipientControl), new PropertyMetadata(true));

		public static readonly DependencyProperty ShowRemoveProperty =
			DependencyProperty.Register("ShowRemove", typeof(bool), typeof(RecipientControl), new PropertyMetadata(true));

		public static readonly DependencyProperty ShowBadgeProperty =
			DependencyProperty.Register("ShowBadge", typeof(bool), typeof(RecipientControl), new PropertyMetadata(true));

		public static readonly DependencyProperty ShowStatusProperty =
			DependencyProperty.Register("ShowStatus", typeof(bool), typeof(RecipientControl), new PropertyMetadata(true));

		public static readonly DependencyProperty ShowAdvancedControlsProperty =
			DependencyProperty.Register("ShowAdvancedControls", typeof(bool), typeof(RecipientControl), new FrameworkPropertyMetadata(true));

		/// <summary>
		/// Contact is normally set by RecipientPropertyChanged, and its callback is where the
		/// PropertyChanged subscription is moved.
		/// </summary>
		public static readonly DependencyProperty ContactProperty =
			DependencyProperty.Register("Contact", typeof(MelvimexContactWrapper), typeof(RecipientControl), new PropertyMetadata(ContactPropertyChanged));

		/// <summary>
		/// Setting Recipient replaces Contact, which in turn runs ContactPropertyChanged.
		/// </summary>
		public static readonly DependencyProperty RecipientProperty =
			DependencyProperty.Register("Recipient", typeof(MelvimexRecipientWrapper), typeof(RecipientControl), new PropertyMetadata(RecipientPropertyChanged));

		public static readonly DependencyProperty ShowDetailsDialogProperty =
			DependencyProperty.Register("ShowDetailsDialog", typeof(bool), typeof(RecipientControl), new PropertyMetadata(true));

		public static readonly DependencyProperty HighLightSearchProperty =
			DependencyProperty.Register("HighLightSearch", typeof(string), typeof(RecipientControl), new PropertyMetadata());

		public static readonly DependencyProperty HighlightColorProperty =
			DependencyProperty.Register("HighlightColor", typeof(Brush), typeof(RecipientControl), new PropertyMetadata());

		/// <summary>
		/// Both language properties share DisplayOfLanguageChanged, so a change to either one
		/// recomputes the language label.
		/// </summary>
		public static readonly DependencyProperty DisplayNotificationLanguageProperty =
			DependencyProperty.Register("DisplayNotificationLanguage", typeof(bool), typeof(RecipientControl), new PropertyMetadata(DisplayOfLanguageChanged));

		public static readonly DependencyProperty DefaultNotificationLanguageProperty =
			DependencyProperty.Register("DefaultNotificationLanguage", typeof(string), typeof(RecipientControl), new PropertyMetadata(DisplayOfLanguageChanged));

		public double BoxHeight
		{
			get { return (double)GetValue(BoxHeightProperty); }
			set { SetValue(BoxHeightProperty, value); }
		}

		public MelvimexContactWrapper Contact
		{
			get { return (MelvimexContactWrapper)GetValue(ContactProperty); }
			set { SetValue(ContactProperty, value); }
		}

		public string DefaultNotificationLanguage
		{
			get { return (string)GetValue(DefaultNotificationLanguageProperty); }
			set { SetValue(DefaultNotificationLanguageProperty, value); }
		}

		public bool DisplayNotificationLanguage
		{
			get { return (bool)GetValue(DisplayNotificationLanguageProperty); }
			set { SetValue(DisplayNotificationLanguageProperty, value); }
		}

		public Brush HighlightColor
		{
			get { return (Brush)GetValue(HighlightColorProperty); }
			set { SetValue(HighlightColorProperty, value); }
		}

		public string HighLightSearch
		{
			get { return (string)GetValue(HighLightSearchProperty); }
			set { SetValue(HighLightSearchProperty, value); }
		}

		/// <summary>
		/// These NotifyWrapper properties are plain CLR properties, not dependency properties; the
		/// constructor creates them with the control's Dispatcher.
		/// </summary>
		public NotifyWrapper<string> NameOrEmail { get; set; }
		public NotifyWrapper<string> RecipientType { get; set; }
		public NotifyWrapper<string> DisplayName { get; set; }
		public NotifyWrapper<string> NotificationLanguage { get; set; }

		public MelvimexRecipientWrapper Recipient
		{
			get { return (MelvimexRecipientWrapper)GetValue(RecipientProperty); }
			set { SetValue(RecipientProperty, value); }
		}

		public bool ShowAdvancedControls
		{
			get { return (bool)GetValue(ShowAdvancedControlsProperty); }
			set { SetValue(ShowAdvancedControlsProperty, value); }
		}

		public bool ShowBadge
		{
			get { return (bool)GetValue(ShowBadgeProperty); }
			set { SetValue(ShowBadgeProperty, value); }
		}

		public bool ShowBorder
		{
			get { return (bool)GetValue(ShowBorderProperty); }
			set { SetValue(ShowBorderProperty, value); }
		}

		public bool ShowDetailsDialog
		{
			get { return (bool)GetValue(ShowDetailsDialogProperty); }
			set { SetValue(ShowDetailsDialogProperty, value); }
		}

		public bool ShowMouseOver
		{
			get { return (bool)GetValue(ShowMouseOverProperty); }
			set { SetValue(ShowMouseOverProperty, value); }
		}

		/// <summary>
		/// Computed by ChangeDisplayOfNotificationLanguage and not meant to be set from outside.
		/// </summary>
		public NotifyWrapper<bool> ShowNotificationLanguage { get; set; }

		public bool ShowRemove
		{
			get { return (bool)GetValue(ShowRemoveProperty); }
			set { SetValue(ShowRemoveProperty, value); }
		}

		public bool ShowStatus
		{
			get { return (bool)GetValue(ShowStatusProperty); }
			set { SetValue(ShowStatusProperty, value); }
		}
		/// <summary>
		/// Always returns DEFAULT_ICON_SIZE and has no setter.
		/// </summary>
		public double SizeOfImage
		{
			get { return DEFAULT_ICON_SIZE; }
		}

		public RecipientControl()
		{
			try
			{
				// The wrappers are created before InitializeComponent, so change callbacks fired
				// by values set in XAML find them non-null.
				ShowNotificationLanguage = new NotifyWrapper<bool>(Dispatcher);
				NotificationLanguage = new NotifyWrapper<string>(Dispatcher);
				NameOrEmail = new NotifyWrapper<string>(Dispatcher);
				RecipientType = new NotifyWrapper<string>(Dispatcher);
				DisplayName = new NotifyWrapper<string>(Dispatcher);
				
				// PreviewKeyDown is used so HandleKeyDown sees Return and Space before child
				// elements process them.
				PreviewKeyDown += HandleKeyDown;

				InitializeComponent();
			}
			catch(Exception ex)
			{
				// Initialisation errors are logged and the constructor returns normally.
				MelvimexCore.Get<ILogger>().LogException(ex);
			}
		}

		private static void ContactPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var rControl = d as RecipientControl;
			var oldContact = e.OldValue as MelvimexContactWrapper;

			if(rControl != null && oldContact?.Item != null)
			{
				// Detaching from the previous contact item stops its property changes from
				// overwriting the fields of the new contact.
				oldContact.Item.PropertyChanged -= rControl.Contact_PropertyChanged;
			}

			// Only an enabled control subscribes and copies fields; a disabled control still
			// stores the new Contact but shows stale values until it is set again.
			if((rControl != null) && (rControl?.IsEnabled == true) && (rControl.Contact?.Item != null))
			{
				rControl.Contact.Item.PropertyChanged += rControl.Contact_PropertyChanged;
				rControl.NameOrEmail.Value = rControl.Contact.NameOrEmail;
				// Recipient is read without a null check; on the path through
				// RecipientPropertyChanged it is non-null, because a contact is only built from a
				// non-null recipient.
				rControl.RecipientType.Value = rControl.Recipient.RecipientType;
				rControl.DisplayName.Value = rControl.Contact.DisplayName;
				// Badge and status are forced to true each time a contact is attached, replacing
				// any value set earlier.
				rControl.ShowBadge = true;
				rControl.ShowStatus = true;
			}
		}

		private static void DisplayOfLanguageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var recipientControl = d as RecipientControl;

			if(recipientControl != null 
				&& recipientControl.IsEnabled)
			{
				// A disabled control ignores language changes, and the label keeps its last value.
				recipientControl.ChangeDisplayOfNotificationLanguage();
			}
		}

		private static void RecipientPropertyChanged(DependencyObject dO, DependencyPropertyChangedEventArgs args)
		{
			CallWrapper.WrapCall(() =>
			{
				var control = dO as RecipientControl;
				if(control == null)
				{
					return;
				}

				// A null recipient, or one without an Item or Contact, clears Contact;
				// ContactPropertyChanged then unsubscribes from the old contact item.
				var newRecipient = args.NewValue as MelvimexRecipientWrapper;

				if(newRecipient != null && newRecipient.Item?.Contact != null)
				{
					// A new wrapper is created on every recipient change, so Contact always
					// changes value and its callback always runs.
					control.Contact = new MelvimexContactWrapper(newRecipient.Item.Contact, control.Dispatcher);
				}
				else
				{
					control.Contact = null;
				}
			});
		}

		private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			CallWrapper.WrapCall(() =>
			{
				// No force flag is passed here, so the dialog opens only when ShowDetailsDialog is
				// true.
				ShowRecipientSettings();

				e.Handled = true;
			});
		}

		private void ChangeDisplayOfNotificationLanguage()
		{
			// For example, with DisplayNotificationLanguage true, a contact that has a Profile
			// gives false, while a contact without a profile, or no contact at all (the
			// null-conditional chain yields null), gives true.
			ShowNotificationLanguage.Value = 
				DisplayNotificationLanguage
				&& Contact?.Item?.OriginalContact?.Profile == null;

			// When the label is hidden, NotificationLanguage keeps its previous text rather than
			// being cleared.
			if(ShowNotificationLanguage.Value)
			{
				SetNotificationLanguageBasedOnSender(Contact?.Item?.NotificationLanguage, true);
			}
		}

		private void Contact_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The work is routed through OnUIThread because it sets dependency properties, which
			// WPF allows only on the control's own thread.
			OnUIThread(() =>
			{
				// The language is recomputed before the null checks, so it still updates while
				// Recipient is null.
				ChangeDisplayOfNotificationLanguage();		

				if(Contact == null || Recipient == null)
				{
					return;
				}

				NameOrEmail.Value = Contact.NameOrEmail;
				RecipientType.Value = Recipient.RecipientType;
				DisplayName.Value = Contact.DisplayName;
				ShowBadge = true;
				ShowStatus = true;
			});
		}

		private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			CallWrapper.WrapCall(() =>
			{
				// With ShowStatus false the click is left unhandled and keeps routing to parent
				// elements.
				if(ShowStatus)
				{
					// Each click flips the grid between Collapsed and Visible; any other state,
					// such as Hidden, becomes Collapsed.
					if(ValidationGrid.Visibility == Visibility.Collapsed)
					{
						ValidationGrid.Visibility = Visibility.Visible;
					}
					else
					{
						ValidationGrid.Visibility = Visibility.Collapsed;
					}

					e.Handled = true;
				}
			});
		}

		private void HighlightTextBlock_MouseEnter(object sender, MouseEventArgs e)
		{
			// The hand cursor is shown only when a click on the text will actually open the
			// details dialog.
			if(ShowDetailsDialog)
			{
				var control = sender as Custom.HighlightTextBlock;

				if(control != null)
				{
					control.Cursor = Cursors.Hand;
				}
			}
		}

		private void HighlightTextBlock_MouseLeave(object sender, MouseEventArgs e)
		{
			if(ShowDetailsDialog)
			{
				var control = sender as Custom.HighlightTextBlock;

				if(control != null)
				{
					control.Cursor = Cursors.Arrow;
				}
			}
		}

		private void OpeningContactDialog(object sender, MouseButtonEventArgs e)
		{
			if(ShowDetailsDialog)
			{
				CallWrapper.WrapCall(() =>
				{
					ShowRecipientSettings(true);

					e.Handled = true;
				});
			}
		}

		/// <summary>
		/// Maps a language code to its localised label text and may make one fallback pass with
		/// DefaultNotificationLanguage.
		/// </summary>
		private void SetNotificationLanguageBasedOnSender(string notificationLanguage, bool performSecondRunOnDefault)
		{
			// A null code falls to the default branch, since no case label matches null.
			switch(notificationLanguage)
			{
				case "en":
					// For example, "de" selects the DE resource text; the codes compare exactly,
					// so "DE" would go to the default branch.
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguageEN_Text", true, "");
					break;

				case "nl":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguageNL_Text", true, "");
					break;

				case "de":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguageDE_Text", true, "");
					break;

				case "es":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguageES_Text", true, "");
					break;

				case "fr":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguageFR_Text", true, "");
					break;

				case "it":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguageIT_Text", true, "");
					break;

				case "pl":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePL_Text", true, "");
					break;

				case "pt":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePT_Text", true, "");
					break;

				case "sv":
					NotificationLanguage.Value =
						ResourceProvider.GetString("melvimexDraftBarNotifyLanguageSV_Text", true, "");
					break;

				default:

					// For an unknown code such as "ja", the method runs once more with
					// DefaultNotificationLanguage and the flag false, so recursion stops after one
					// level; an unknown default leaves the previous text in place.
					if(DefaultNotificationLanguage != null && performSecondRunOnDefault)
					{
						SetNotificationLanguageBasedOnSender(DefaultNotificationLanguage, false);
					}

					break;
			}
		}

		private void ShowRecipientSettings(bool forceDialogToOpen = false)
		{
			// Every link from Recipient through Item, Contact, Message and Account must be
			// non-null, because the dialog needs the contact, the account's ContactBook and the
			// recipient item.
			if((ShowDetailsDialog || forceDialogToOpen)
				&& Recipient != null
				&& Recipient.Item != null
				&& Recipient.Item.Contact != null
				&& Recipient.Item.Message != null
				&& Recipient.Item.Message.Account != null)
			{
				MelvimexCore.Get<IUIController>()
					.ShowContactDetailsDialog(Recipient.Item.Contact, Recipient.Item.Message.Account.ContactBook, Recipient.Item);
			}
		}

		private void Viewbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			CallWrapper.WrapCall(() =>
			{
				if(ShowRemove)
				{
					// Handled is set whenever ShowRemove is on, even when there is no item to
					// remove.
					e.Handled = true;

					var recipient = Recipient;
					if(recipient?.Item != null)
					{
						// The removal task is started and not awaited.
						Recipient.Item.RemoveFromMessageAsync().Forget();
					}
				}
			});
		}

		private void HandleKeyDown(object sender, KeyEventArgs e)
		{
			// Return or Space on the focused remove element performs the same removal as a click
			// on it, but this path does not check ShowRemove and leaves the key event unhandled.
			if (e.Key == Key.Return || e.Key == Key.Space)
			{
				if (RemoveRecipient.IsFocused)
				{
					CallWrapper.WrapCall(() =>
					{
						var recipient = Recipient;
						if (recipient != null && recipient.Item != null)
						{
							Recipient.Item.RemoveFromMessageAsync().Forget();
						}
					});
				}
			}
		}
	}
}
