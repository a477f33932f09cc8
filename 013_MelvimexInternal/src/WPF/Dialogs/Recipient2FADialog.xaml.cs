/*
 * Lets the user choose how a participant of an incoming conversation must verify, and enter a
 * phone number or access code when that method needs one. The constructor builds the bound
 * wrappers, keeps a filtered and reordered list of methods, loads the XAML, then sets which fields
 * are editable and whether Save is allowed. Selection, text and phone-validation events rerun
 * those two checks, which drive EnableSaveButton. Apply sends the chosen method to the
 * conversation. On success it updates the contact, may offer to store a new SMS number, refreshes
 * the conversation and closes.
 */
namespace Melvimex.Internal.WPF.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Forms;

    using Melvimex.Common;
    using Melvimex.Communication.Api.Models;
    using Melvimex.Internal.Models.Interfaces;
    using Melvimex.Internal.WPF.Custom;
    using Melvimex.Internal.WPF.Wrappers;
    using Melvimex.Localization.Provider;
    using Melvimex.Mail;
    using Melvimex.Recipients;

    /// <summary>
    /// Interaction logic for Recipient2FADialog.xaml
    /// </summary>
    public partial class Recipient2FADialog : MelvimexDialogBase
    {
        /// <summary>
        /// Compared after ToLowerInvariant, so ids that differ only in letter case match.
        /// </summary>
        private const string DEFAULT_SMS_ID_NAME = "defaultsms";

        private readonly NotifyWrapper<string> _accessCode;

        private readonly NotifyWrapper<bool> _canEnterAccessCode;
        
        private readonly NotifyWrapper<bool> _canEnterPhoneNumber;

        private readonly IMelvimexIncomingConversation _conversation;

        private readonly NotifyWrapper<string> _phoneNumber;

        private readonly NotifyWrapper<IEnumerable<EntityVerification>> _verifications;

        /// <summary>
        /// Initializes a new instance of the <see cref="Recipient2FADialog"/> class.
        /// </summary>
        /// <param name="incomingConversation">Melvimex conversation.</param>
        /// <param name="participantWrapper">Participant.</param>
        public Recipient2FADialog(IMelvimexIncomingConversation incomingConversation, ParticipantWrapper participantWrapper)
        {
            try
            {
                this._conversation = incomingConversation;

                // With no participant, no wrapper is created and the XAML is not loaded, so every
                // wrapper field stays null.
                if (participantWrapper != null)
                {
                    // Wrappers are built before InitializeComponent so the bindings find them.
                    // SetCanChangeValues reads VerificationTypeCombo without a null check, so it
                    // must run after InitializeComponent.
                    this.EnableSaveButton = new NotifyWrapper<bool>(this.Dispatcher);

                    this._canEnterAccessCode = new NotifyWrapper<bool>(this.Dispatcher);
                    this._accessCode = new NotifyWrapper<string>(this.Dispatcher);

                    this._canEnterPhoneNumber = new NotifyWrapper<bool>(this.Dispatcher);

                    var filteredVerificationMethods = this.FilterVerificationMethods(participantWrapper.VerificationMethods);
                    this._verifications = new NotifyWrapper<IEnumerable<EntityVerification>>(this.Dispatcher)
                    {
                        Value = filteredVerificationMethods,
                    };

                    this._phoneNumber = new NotifyWrapper<string>(this.Dispatcher)
                    {
                        Value = string.Empty,
                    };

                    this.Participant = participantWrapper;

                    this.UsersRegion = participantWrapper.Account?.PhoneValidation?.UsersDefaultRegion;

                    this.InitializeComponent();

                    this.SetCanChangeValues();
                    this.DetermineVerificationSetCorrectly();
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(e, Common.Types.ELogLevel.Error, this._conversation.Account);
            }
        }

        /// <summary>
        /// Gets or sets the access code.
        /// </summary>
        public string AccessCode
        {
            get
            {
                // The null-conditional covers reads when the participant was null and the wrapper
                // never got built.
                return this._accessCode?.Value;
            }

            set
            {
                // Every assignment revalidates, so Save follows the entered code.
                this._accessCode.Value = value;

                this.DetermineVerificationSetCorrectly();
            }
        }

        /// <summary>
        /// Gets a value indicating whether an access code can be entered.
        /// If this value is false the textbox will be disabled.
        /// Access code needs to be confirmed in order to change it.
        /// </summary>
        public NotifyWrapper<bool> CanEnterAccessCode
        {
            get
            {
                return this._canEnterAccessCode;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an phone number can be entered.
        /// If this value is false the textbox will be disabled.
        /// Needs to be confirmed in order to change it.
        /// </summary>
        public NotifyWrapper<bool> CanEnterPhoneNumber
        {
            get
            {
                return this._canEnterPhoneNumber;
            }
        }

        /// <summary>
        /// Gets participant email.
        /// </summary>
        public string Email
        {
            get
            {
                return this.Participant.Item.Email;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the save button is enabled.
        /// </summary>
        public NotifyWrapper<bool> EnableSaveButton { get; set; }

        /// <summary>
        /// Gets the participant full name, otherwise the email.
        /// </summary>
        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Participant.Item.FullName))
                {
                    return this.Participant.Item.FullName;
                }

                return this.Participant.Item.Email;
            }
        }

        /// <summary>
        /// Gets the participant.
        /// </summary>
        public ParticipantWrapper Participant { get; set; }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return this._phoneNumber?.Value;
            }

            set
            {
                this._phoneNumber.Value = value;

                this.DetermineVerificationSetCorrectly();
            }
        }

        /// <summary>
        /// Gets the region for the user.
        /// </summary>
        public string UsersRegion { get; }

        /// <summary>
        /// Gets the verification methods that can be set on the conversation.
        /// </summary>
        public NotifyWrapper<IEnumerable<EntityVerification>> Verifications
        {
            get
            {
                return this._verifications;
            }
        }

        private void AccessCodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.DetermineVerificationSetCorrectly();
        }

        private async void ApplyButton_Click(object sender, EventArgs e)
        {
            var successfull = await this.UpdateAccessRights();
            // UpdateAccessRights disables Save before its request, so it is turned back on here
            // whatever the outcome.
            this.EnableSaveButton.Value = true;

            if (!successfull)
            {
                this._melvimexUIController.ShowAlert(ResourceProvider.GetString("melvimexAccountVerificationProblemUpdateFailedError_Text"), false);
            }
            else
            {
                var contact = this.Participant.Account.ContactBook.GetContact(new EmailAddress(this.Participant.Item.Email), false);

                await contact.Book.UpdateSecureEmailContactDetailsAsync(contact);

                var selectedValue = this.VerificationTypeCombo.SelectedValue as EntityVerification;
                // Offers to store the number only for SMS, and only when the entered number
                // differs from the contact's saved one.
                if (selectedValue?.VerificationType == EVerificationType.Sms
                    && contact.PhoneNumber != this.PhoneNumber)
                {
                    await this.AskToUpdatePhoneNumber(contact);
                }

                // Refreshes the conversation before closing so it reflects the new verification
                // method.
                this._conversation.Refresh();
                this.Close();
            }
        }

        private async Task AskToUpdatePhoneNumber(Melvimex.Internal.Models.Interfaces.IMelvimexContact contact)
        {
            // The localized caption takes, in order, the contact's address, its masked current
            // number and the newly entered number.
            var messageToUser = string.Format(
                ResourceProvider.GetString("melvimexUpdateContactPhone_Caption"),
                contact.EmailAddress.Original,
                contact.PhoneNumberMasked,
                this.PhoneNumber);

            var messageBoxResult = System.Windows.Forms.MessageBox.Show(
                messageToUser,
                ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;

            if (messageBoxResult)
            {
                // The contact's number changes only if the user answers Yes; No leaves it
                // untouched.
                await this.Participant.UpdateContactPhoneNumber(contact, this.PhoneNumber);
            }
        }

        /// <summary>
        /// Sets EnableSaveButton from the selected method. Without a selection or a conversation it
        /// is false. A method that needs no input is true. SMS needs a validation control with no
        /// errors and a non-empty number. Password needs non-empty text in the box, which is read
        /// directly rather than through AccessCode. None and Direct are true. Any other type that
        /// needs input stays false.
        /// </summary>
        private void DetermineVerificationSetCorrectly()
        {
            var correct = false;
            var selectedValue = this.VerificationTypeCombo?.SelectedValue as EntityVerification;

            if (selectedValue != null
                && this._conversation != null)
            {
                if (!selectedValue.RequiresUserInput)
                {
                    correct = true;
                }
                else
                {
                    switch (selectedValue.VerificationType)
                    {
                        case EVerificationType.Sms:
                            correct = this.PhoneValidation != null
                                && !string.IsNullOrEmpty(this.PhoneNumber)
                                && !this.PhoneValidation.HasErrors;
                            break;

                        case EVerificationType.Password:
                            correct = this.AccessCodeTextBox != null
                                && !string.IsNullOrEmpty(this.AccessCodeTextBox.Text);
                            break;

                        case EVerificationType.None:
                        case EVerificationType.Direct:
                            correct = true;
                            break;
                    }
                }
            }

            this.EnableSaveButton.Value = correct;
        }

        private IEnumerable<EntityVerification> FilterVerificationMethods(IEnumerable<EntityVerification> verificationMethods)
        {
            // Drops SMS methods that take no user input, then puts the default SMS entry first,
            // because true sorts above false when ordering descending. The sort is stable, so the
            // rest keep their order: [password, defaultsms, direct] becomes [defaultsms, password,
            // direct]. The query is deferred and runs again on each enumeration.
            return verificationMethods
                .Where(v => !(v.VerificationType == EVerificationType.Sms && !v.RequiresUserInput)) // Can't be filled in - Provided by Melvimex
                .OrderByDescending(v => v.Id.ToLowerInvariant() == DEFAULT_SMS_ID_NAME); // For some reason the defaultSMS isn't always the last one
        }

        private void PhoneValidation_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            this.DetermineVerificationSetCorrectly();
        }

        private void SetCanChangeValues()
        {
            // Both flags are reset first, so switching away from a method disables the field it
            // had enabled.
            this._canEnterPhoneNumber.Value = false;
            this._canEnterAccessCode.Value = false;
            var selectedValue = this.VerificationTypeCombo.SelectedValue as EntityVerification;

            if (selectedValue != null)
            {
                switch (selectedValue.VerificationType)
                {
                    case EVerificationType.Sms:
                        // The phone can be edited only if the participant's current access right
                        // is SMS and may be changed, and the default SMS entry is selected.
                        this._canEnterPhoneNumber.Value = this.Participant.Item.AccessRight.AccessRightType == EAccessRightType.Sms
                                                   && this.Participant.Item.AccessRight.CanChangeAccessRight
                                                   && selectedValue.Id.ToLowerInvariant() == DEFAULT_SMS_ID_NAME;
                        break;

                    case EVerificationType.Password:
                        if (selectedValue.RequiresUserInput)
                        {
                            this._canEnterAccessCode.Value = true;
                        }

                        break;
                    default:

                        break;
                }
            }
        }

        private async Task<bool> UpdateAccessRights()
        {
            // Methods other than SMS and Password send this empty string as their verification
            // value.
            string verification = string.Empty;

            var selectedValue = this.VerificationTypeCombo?.SelectedValue as EntityVerification;
            if (selectedValue != null
                && this._conversation != null)
            {
                switch (selectedValue.VerificationType)
                {
                    case EVerificationType.Sms:
                        verification = this.PhoneNumber?.Trim();
                        break;
                    case EVerificationType.Password:
                        verification = this.AccessCode?.Trim();
                        break;
                    default:
                        break;
                }

                // Disabled while the request is awaited, so Save cannot be pressed again
                // meanwhile.
                this.EnableSaveButton.Value = false;
                var isSuccesfull = await this._conversation.UpdateVerificationMethodAsync(this.Participant.Item.Uuid, selectedValue.VerificationType, selectedValue.Id, verification, selectedValue.RequiresUserInput);
                return isSuccesfull;
            }

            // Nothing selected, or no conversation, means no request is sent and the update counts
            // as failed.
            return false;
        }

        private void VerificationType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Editability is set before validation, matching the constructor's order.
            this.SetCanChangeValues();
            this.DetermineVerificationSetCorrectly();
        }
    }
}
