/*
 * Code-behind for a recipients list control that lets the user fill a phone-number text box from
 * the address book. Clicking the address-book button asks the recipient store for phone numbers
 * through AddinCallWrapper.WaitCall, then searches upward from the button for the grid named
 * AccessRightDataGrid and writes the first number into its PhoneTextBox. A private flag makes a
 * lookup that starts while another is in progress return null at once. Failures in either step are
 * logged and swallowed, leaving the text box as it was.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Internal.WPF.Utils;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Recipients;

namespace Melvimex.Internal.WPF.Controls
{
    public partial class RecipientsListVerificationMethodControl
    {
        private bool _recipientFromAddressBookDisplayed;
        /// <summary>
        /// Resolved once from MelvimexCore when the control is constructed, not on each click.
        /// </summary>
        private readonly IRecipientStore _recipientStore = MelvimexCore.Get<IRecipientStore>();

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            nameof(Message)
            , typeof(IMelvimexMessageOutlookEmail)
            , typeof(RecipientsListVerificationMethodControl)
            , new PropertyMetadata());

        public IMelvimexMessageOutlookEmail Message
        {
            get => (IMelvimexMessageOutlookEmail)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public static readonly DependencyProperty RecipientsProperty = DependencyProperty.Register(
            nameof(Recipients)
            , typeof(ObservableCollection<MelvimexRecipientWrapper>)
            , typeof(RecipientsListVerificationMethodControl)
            , new PropertyMetadata());

        public ObservableCollection<MelvimexRecipientWrapper> Recipients
        {
            get => (ObservableCollection<MelvimexRecipientWrapper>)GetValue(RecipientsProperty);
            set => SetValue(RecipientsProperty, value);
        }

        public RecipientsListVerificationMethodControl()
        {
            InitializeComponent();
        }

        private void AddressBook_Button_Click(object sender, RoutedEventArgs e)
        {
            if(!(sender is Button button))
            {
                return;
            }

            var phoneNumbers = GetPhoneNumbersFromAddressBook();
            try
            {
                // Count() enumerates the returned sequence; a null result, an empty list or a
                // control that is not visible leaves the text box untouched.
                if (IsVisible && phoneNumbers != null && phoneNumbers.Count() >= 1)
                {
                    // The search starts from the clicked button, so it finds the nearest ancestor
                    // grid with that name and the text box inside it.
                    Grid phoneNumberSelector = Utils.Utils.FindParent<Grid>(button, "AccessRightDataGrid");
                    TextBox phoneTextBox = phoneNumberSelector.FindChild<TextBox>("PhoneTextBox");
            
                    if (phoneTextBox != null)
                    {
                        phoneTextBox.Text = phoneNumbers.FirstOrDefault();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        private IEnumerable<string> GetPhoneNumbersFromAddressBook()
        {
            if (_recipientFromAddressBookDisplayed) return null;

            try
            {
                // Set before the store call, so a click handled while the lookup is still running
                // sees the flag and gets null.
                _recipientFromAddressBookDisplayed = true;

                return
                    AddinCallWrapper.WaitCall(() => _recipientStore.GetPhoneNumbersFromAddressBook(true));
            }
            catch (System.Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
            finally
            {
                // Reset in finally so the flag clears whether the lookup returned or threw;
                // otherwise one failure would block every later lookup.
                _recipientFromAddressBookDisplayed = false;
            }

            return null;
        }
    }
}
