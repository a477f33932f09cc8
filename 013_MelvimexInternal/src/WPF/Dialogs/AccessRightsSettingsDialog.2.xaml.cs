/*
 * Code-behind for a WPF dialog where the user edits per-recipient access-right settings for one
 * Outlook message. The constructor wraps each of the message's recipients in a
 * MelvimexRecipientWrapper, sorts them, and splits them into verified and unverified lists for
 * binding. It keeps the Unsecure and Invalid flags current by listening to the message's weak
 * property-changed event. When the primary button is clicked, it offers to copy a changed phone
 * number or access code back to the stored contact, then closes. On close, it revalidates the
 * envelope, unsubscribes and disposes every wrapper.
 */
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Dialogs.Models;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Recipients;
using Melvimex.Validation;

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Melvimex.Internal.Models;
using Melvimex.Internal.WPF.Custom;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class AccessRightsSettingsDialog : MelvimexDialogBase
    {
        /// <summary>
        /// Backing dependency property for IsRefreshButtonVisible, which
        /// UpdateRefreshButtonVisibility recomputes on load and after a retry.
        /// </summary>
        public static readonly DependencyProperty IsRefreshButtonVisibleProperty = DependencyProperty.Register("IsRefreshButtonVisible", typeof(bool), typeof(AccessRightsSettingsDialog), new PropertyMetadata());

        private readonly NotifyWrapper<int> _commonIndex;
        private readonly NotifyWrapper<string> _defaultAccessCode;
        private readonly bool _forceValid;
        private readonly NotifyWrapper<bool> _invalid;
        private readonly NotifyWrapper<int> _recipientCount;
        private readonly NotifyWrapper<bool> _unsecure;
        private readonly NotifyWrapper<IMelvimexMessageOutlookEmail> _wrappedMessage;
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Holds all wrapped recipients, and owns the wrappers that SetRecipients disposes before
        /// it rebuilds the lists.
        /// </summary>
        private readonly ObservableCollection<MelvimexRecipientWrapper> _recipients;
        /// <summary>
        /// Recipients whose first verification is EVerificationType.None; every other recipient
        /// goes in _verifiedRecipients, so the two lists together hold each entry of _recipients
        /// once.
        /// </summary>
        private readonly ObservableCollection<MelvimexRecipientWrapper> _unverifiedRecipients;
        private readonly ObservableCollection<MelvimexRecipientWrapper> _verifiedRecipients;

        public NotifyWrapper<int> CommonIndex
        {
            get
            {
                return _commonIndex;
            }
        }

        public NotifyWrapper<string> DefaultAccessCode
        {
            get
            {
                return _defaultAccessCode;
            }
        }

        /// <summary>
        /// Falls back to "nl" when the message, its account or the account profile is null;
        /// otherwise it uses the profile's language.
        /// </summary>
        public string DefaultNotificationLanguage
        {
            get
            {
                if (_message == null || _message.Account == null || _message.Account.Profile == null)
                {
                    return "nl";
                }

                return _message.Account.Profile.Language;
            }
        }

        public bool ForceValid
        {
            get
            {
                return _forceValid;
            }
        }

        public NotifyWrapper<bool> Invalid
        {
            get
            {
                return _invalid;
            }
        }

        public NotifyWrapper<int> RecipientCount
        {
            get
            {
                return _recipientCount;
            }
        }

        public NotifyWrapper<bool> Unsecure
        {
            get
            {
                return _unsecure;
            }
        }

        public ObservableCollection<MelvimexRecipientWrapper> UnverifiedRecipients
        {
            get
            {
                return _unverifiedRecipients;
            }
        }

        public ObservableCollection<MelvimexRecipientWrapper> VerifiedRecipients
        {
            get
            {
                return _verifiedRecipients;
            }
        }

        public NotifyWrapper<IMelvimexMessageOutlookEmail> WrappedMessage
        {
            get
            {
                return _wrappedMessage;
            }
        }

        public bool IsRefreshButtonVisible
        {
            get { return (bool)GetValue(IsRefreshButtonVisibleProperty); }
            set { SetValue(IsRefreshButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Every wrapper is tied to this dialog's Dispatcher, so it must be built on the UI thread.
        /// An exception anywhere in the body is logged and not rethrown, which can leave later
        /// fields unset.
        /// </summary>
        public AccessRightsSettingsDialog(IMelvimexMessageOutlookEmail message, bool forceValid = false)
        {
            try
            {
                _message = message;
                // Subscribes through the weak event; the Closed handler removes the same handler
                // again.
                _message.PropertyChangedWeak += Message_PropertyChanged;

                _wrappedMessage = new NotifyWrapper<IMelvimexMessageOutlookEmail>(Dispatcher, null)
                {
                    Value = _message
                };

                _recipients = new ObservableCollection<MelvimexRecipientWrapper>();
                _unverifiedRecipients = new ObservableCollection<MelvimexRecipientWrapper>();
                _verifiedRecipients = new ObservableCollection<MelvimexRecipientWrapper>();

                _commonIndex = new NotifyWrapper<int>(Dispatcher, null);
                _defaultAccessCode = new NotifyWrapper<string>(Dispatcher, null);
                // Hooks validation before InitializeComponent, so a value that bindings push in
                // during initialization is already checked.
                _defaultAccessCode.PropertyChanged += DefaultAccessCode_PropertyChanged;
                _invalid = new NotifyWrapper<bool>(Dispatcher, null);
                _unsecure = new NotifyWrapper<bool>(Dispatcher, null);
                _recipientCount = new NotifyWrapper<int>(Dispatcher, null);
                _forceValid = forceValid;

                InitializeComponent();
                InitBase();

                Closed += AccessRightsSettingsDialog_Closed;
                Loaded += OnComponentLoad;
                // Runs after InitializeComponent, so the bound collections and flags are filled
                // only once the visual tree exists.
                SetRecipients(message.Recipients.Recipients);
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, null);
            }
        }

        /// <summary>
        /// Snapshot of each wrapper's SecurityIndex, taken just after the wrapper is created in
        /// SetRecipients. It is written back on first show and after every recipient rebuild.
        /// </summary>
        List<Tuple<MelvimexRecipientWrapper, int>> _startingRecipientSecurityIndex = new List<Tuple<MelvimexRecipientWrapper, int>>();

        /// <summary>
        /// Once the dialog is first shown, puts each recipient's SecurityIndex back to its value
        /// from when the wrapper was created.
        /// </summary>
        protected override void OnFirstShown()
        {
            base.OnFirstShown();

            _startingRecipientSecurityIndex.Map(t => t.Item1.SecurityIndex = t.Item2);
        }

        /// <summary>
        /// Revalidates the envelope first, while the message still holds the edited settings, and
        /// then detaches from the message and releases the wrappers.
        /// </summary>
        private void AccessRightsSettingsDialog_Closed(object sender, EventArgs e)
        {
            try
            {
                if (_message != null)
                {
                    _message.Validation.RevalidateEnvelope();

                    _message.PropertyChangedWeak -= Message_PropertyChanged;
                    _recipients.Map(r => r.Dispose());
                    _recipients.Clear();
                    _unverifiedRecipients.Map(r => r.Dispose());
                    _unverifiedRecipients.Clear();
                    _verifiedRecipients.Map(r => r.Dispose());
                    _verifiedRecipients.Clear();
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, null);
            }
        }

        /// <summary>
        /// Asks whether the contact's stored access code should be replaced by the code entered for
        /// this message. The caption is filled with the address, the old code and the new code.
        /// </summary>
        private async Task AskToUpdateAccessCode(MelvimexRecipientWrapper recipient)
        {
            var reci = recipient.Item;
            var result = System.Windows.Forms.MessageBox.Show(
                string.Format(ResourceProvider.GetString("melvimexUpdateContactAccessCode_Caption", true), reci.Contact.EmailAddress.Original, reci.Contact.AccessCode, reci.AccessCode),
                ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title", true),
                MessageBoxButtons.YesNo);

            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                // On Yes, only the accessCode argument carries a value; phoneNumber,
                // verificationMethod and voiceCall are passed as empty strings.
                await recipient.Item.Contact.UpdateContact2FADetailsAsync(
                    phoneNumber: "",
                    verificationMethod: "",
                    voiceCall: "",
                    accessCode: recipient.Item.AccessCode);
            }
        }

        /// <summary>
        /// Same flow as AskToUpdateAccessCode, but shows the masked stored number next to the
        /// number entered for this message.
        /// </summary>
        private async Task AskToUpdatePhoneNumber(MelvimexRecipientWrapper recipient)
        {
            var reci = recipient.Item;
            var result = System.Windows.Forms.MessageBox.Show(
                string.Format(ResourceProvider.GetString("melvimexUpdateContactPhone_Caption", true), reci.Contact.EmailAddress.Original, reci.Contact.PhoneNumberMasked, reci.AccessPhoneNumber),
                ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title", true),
                MessageBoxButtons.YesNo);

            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                // The entered number is passed as voiceCall, and the other three arguments are
                // empty strings.
                await recipient.Item.Contact.UpdateContact2FADetailsAsync(
                    phoneNumber: "",
                    verificationMethod: "",
                    voiceCall: recipient.Item.AccessPhoneNumber,
                    accessCode: "");
            }
        }

        /// <summary>
        /// Revalidates the default access code whenever it changes. A blank value and a non-blank
        /// invalid value get different error texts, and a valid one clears all errors.
        /// </summary>
        private void DefaultAccessCode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (MelvimexRecipient.ValidAccessCodeCheck(DefaultAccessCode.Value))
            {
                DefaultAccessCode.ClearErrors();
            }
            else if (string.IsNullOrWhiteSpace(DefaultAccessCode.Value))
            {
                DefaultAccessCode.SetErrors(
                    new List<string>
                    {
                        ResourceProvider.GetString("melvimexAccessRightInvalidPhone_Text", true),
                    }
                );
            }
            else
            {
                DefaultAccessCode.SetErrors(
                    new List<string>
                    {
                        ResourceProvider.GetString("melvimexAccessRightInvalidAccessCode_Text", true),
                    }
                );
            }
        }

        /// <summary>
        /// A change to security settings only recomputes the two flags. A change to the recipient
        /// set rebuilds every list and then restores the saved indices.
        /// </summary>
        private void Message_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.RECIPIENTS_SECURITY_SETTINGS)
            {
                Unsecure.Value = RecipientsAreUnsecure();
                Invalid.Value = !_message.ValidSecuritySettings();
            }
            else if (e.ChangedProperty == EPropertyChanged.RECIPIENTS)
            {
                SetRecipients(_message.Recipients.Recipients);
                _startingRecipientSecurityIndex.Map(t => t.Item1.SecurityIndex = t.Item2);
            }
        }

        /// <summary>
        /// An empty recipient list counts as secure, because All is true when there are no
        /// elements.
        /// </summary>
        private bool RecipientsAreUnsecure()
        {
            // If every recipient has an access right other than none, the set is secure at once.
            if (_recipients.All(r => r.Item != null && r.Item.AccessRightNotNone))
            {
                return false;
            }

            // Otherwise the set is secure only when every recipient has exactly one verification
            // of type Melvimex. For example, one recipient with no access right and an Sms
            // verification makes the result true.
            return !_recipients.All(r => r.Item != null && r.Item.Verifications.Count == 1 && r.Item.Verifications.FirstOrDefault().VerificationType == EVerificationType.Melvimex);
        }

        private void SetRecipients(IEnumerable<IMelvimexRecipient> recipients)
        {
            // Disposes only the wrappers in _recipients. The other two lists share those same
            // objects, so they are only cleared.
            _recipients.Map(r => r.Dispose());

            _recipients.Clear();
            _verifiedRecipients.Clear();
            _unverifiedRecipients.Clear();

            // OrderBy sorts false before true, so recipients whose contact's first verification is
            // None go last. Ties sort by canonical address, ignoring case. For example, with b@x
            // (None), C@x and a@x, the order is a@x, C@x, b@x. A contact with null verifications
            // gets the key false.
            var wrappedRecipients = recipients
                .OrderBy(r => r.Contact?.Verifications?.Any() == true && r.Contact?.Verifications[0]?.VerificationType == EVerificationType.None)
                .ThenBy(r => r.Contact?.EmailAddress?.Canonical, StringComparer.OrdinalIgnoreCase)
                .Select(r => new MelvimexRecipientWrapper(r, Dispatcher, this))
                .ToList();

            // wrappedRecipients is built once, so this list, _recipients, _unverifiedRecipients
            // and _verifiedRecipients all share the same wrapper objects, and a saved index is
            // written back to the wrappers held in _recipients.
            _startingRecipientSecurityIndex = wrappedRecipients
                .Select(r => Tuple.Create(r, r.SecurityIndex))
                .ToList();

            wrappedRecipients.Map(r => _recipients.Add(r));

            // This split checks the wrapper's Verifications, while the sort checks the contact's.
            wrappedRecipients.Where(r => r.Verifications?.Any() == true && r.Verifications?[0]?.VerificationType == EVerificationType.None).Map(r => _unverifiedRecipients.Add(r));
            // The exact complement of the filter above, so recipients with null or empty
            // verifications count as verified.
            wrappedRecipients.Where(r => r.Verifications?.Any() != true || r.Verifications?[0]?.VerificationType != EVerificationType.None).Map(r => _verifiedRecipients.Add(r));

            // Both flags are recomputed after every rebuild, so the bindings match the new
            // recipient set.
            Unsecure.Value = RecipientsAreUnsecure();
            Invalid.Value = !_message.ValidSecuritySettings();

            _recipientCount.Value = _recipients.Count;
        }

        /// <summary>
        /// Runs the phone pass to completion before the access-code pass, and closes only after
        /// both prompts are finished.
        /// </summary>
        private async void MelvimexDialogBase_PrimaryButtonClicked(object sender, EventArgs e)
        {
            // Prompts only for SMS recipients that need user input and have a valid phone number
            // (a null validity counts as invalid). The entered number must differ from a non-blank
            // stored contact number.
            await _recipients
                    .Where(r => !string.IsNullOrWhiteSpace(r.Item.Contact.PhoneNumber))
                    .Where(r => !string.IsNullOrWhiteSpace(r.Item.AccessPhoneNumber))
                    .Where(r => r.Item.AccessPhoneNumber != r.Item.Contact.PhoneNumber)
                    .Where(r => r.Item.SelectedVerification.VerificationType == EVerificationType.Sms)
                    .Where(r => r.Item.SelectedVerification.RequiresUserInput)
                    .Where(r => r.Item.ValidPhoneNumber.GetValueOrDefault())
                    .MapAsync(AskToUpdatePhoneNumber);

            // Same filter for Password verification, comparing the entered access code with the
            // contact's stored code.
            await _recipients
                    .Where(r => !string.IsNullOrWhiteSpace(r.Item.Contact.AccessCode))
                    .Where(r => !string.IsNullOrWhiteSpace(r.Item.AccessCode))
                    .Where(r => r.Item.AccessCode != r.Item.Contact.AccessCode)
                    .Where(r => r.Item.SelectedVerification.VerificationType == EVerificationType.Password)
                    .Where(r => r.Item.SelectedVerification.RequiresUserInput)
                    .Where(r => r.Item.ValidAccessCode)
                    .MapAsync(AskToUpdateAccessCode);

            Close();
        }

        private void OnComponentLoad(object sender, RoutedEventArgs e)
        {
            UpdateRefreshButtonVisibility();
        }

        /// <summary>
        /// The refresh button shows while any recipient's contact has null verifications.
        /// </summary>
        private void UpdateRefreshButtonVisibility()
        {
            IsRefreshButtonVisible = _recipients.Any(r => r.Item.Contact.Verifications == null);
        }

        /// <summary>
        /// Reloads only the contacts whose verifications are null, then recomputes visibility right
        /// away from their current state.
        /// </summary>
        private void OnTryAgainButtonClick(object sender, RoutedEventArgs e)
        {
            _recipients.Where(r => r.Item.Contact.Verifications == null).Map(r => { r.Item.Contact.Reload(true); });
            UpdateRefreshButtonVisibility();
        }
    }
}
