/*
 * Edits one contact's display name or email, notification language, phone number and access code,
 * and saves them through the contact and its book. The constructor snapshots each starting value
 * and sets the matching property. Each setter that sees a new value re-evaluates
 * PrimaryButtonIsEnabled, which is true only when some field differs from its snapshot and the
 * phone number is either validated or unchanged. The view exchanges the language as an index into
 * a list of localized names, while the dialog stores it as a two-letter code; two lookup methods
 * convert in each direction. Saving creates the contact if needed, pushes the details and closes.
 * On close, a changed contact that is on the server is reloaded.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;

#endregion

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class ContactDetailsDialog
    {
        #region Properties

        #region Public properties

        public IMelvimexContactBook MelvimexContactBook
        {
            get
            {
                return _book;
            }
        }

        public IMelvimexRecipient MelvimexRecipient
        {
            get
            {
                return _recipient;
            }
        }

        public MelvimexContactWrapper Contact
        {
            get
            {
                return _contact;
            }
        }

        /// <summary>
        /// Language of the notification to the receiver
        /// </summary>
        public string NotificationLanguage
        {
            get
            {
                return _notificationLanguage;
            }
            set
            {
                // Setters here and below act only on a real change, and each such change re-runs
                // SetEnablingStatusPrimaryButton.
                if (_notificationLanguage != value)
                {
                    _notificationLanguage = value;
                    SetEnablingStatusPrimaryButton();
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read, in the fixed order EN, NL, DE, ES, FR, IT, PL, PT, SV;
        /// LanguageIndex relies on the two lookup methods naming these same resources.
        /// </summary>
        public List<string> Languages
        {
            get
            {
                return new List<string>
                {
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguageEN_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguageNL_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguageDE_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguageES_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguageFR_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguageIT_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePL_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePT_Text"),
                    ResourceProvider.GetString("melvimexDraftBarNotifyLanguageSV_Text")
                };
            }
        }

        public int LanguageIndex
        {
            get
            {
                // Converts code to localized name to position; for example "de" becomes the DE
                // text at index 2. A blank or unknown code maps to String.Empty, and FindIndex
                // gives -1 when no entry equals it.
                return Languages.FindIndex(GetNotificationLanguageFromISO639(NotificationLanguage).Equals);
            }
            set
            {
                // The index must lie within 0 to 8; its name is turned back into a code by
                // SetNotificationLanguage.
                SetNotificationLanguage(Languages[value]);
            }
        }

        public string NameOrEmailOfContact
        {
            get
            {
                return _nameOrEmailOfContact;
            }
            set
            {
                if (_nameOrEmailOfContact != value)
                {
                    _nameOrEmailOfContact = value;
                    SetEnablingStatusPrimaryButton();
                }
            }
        }

        public string AccessCode
        {
            get
            {
                return _accessCode;
            }
            set
            {
                if (_accessCode != value)
                {
                    _accessCode = value;
                    SetEnablingStatusPrimaryButton();
                }
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    SetEnablingStatusPrimaryButton();
                }
            }
        }

        public bool PhoneValidationIsCorrect
        {
            get
            {
                return _phoneValidationIsCorrect;
            }
            // Set by PhoneValidation_ErrorsChanged; a change also re-evaluates the primary button.
            set
            {
                if (_phoneValidationIsCorrect != value)
                {
                    _phoneValidationIsCorrect = value;
                    SetEnablingStatusPrimaryButton();
                }
            }
        }

        #endregion

        #endregion

        #region Construction & initialization

        public ContactDetailsDialog(IMelvimexContact contact, IMelvimexContactBook book, IMelvimexRecipient recipient = null)
        {
            try
            {
                _contact = new MelvimexContactWrapper(contact, Dispatcher);
                _book = book;
                _recipient = recipient;
                _melvimexContact = contact;

                // Each snapshot field is assigned before its property, because assignment runs
                // right to left, so the setter compares against it. Earlier setter calls see later
                // snapshots still null. The last call, through AccessCode, runs with all four
                // values equal to their snapshots, which leaves PrimaryButtonIsEnabled false.
                string value = NameOrEmailOfContact = _nameOrEmailOfContactAtStart = Contact.NameOrEmail ?? string.Empty;

                // The language falls back from the contact's own setting to the owning account's
                // profile language and finally to "en".
                value = NotificationLanguage = _notificationLanguageAtStart = Contact?.Item?.NotificationLanguage ?? Contact?.Item?.Book?.Account?.Profile?.Language ?? "en";

                value = PhoneNumber = _phoneNumberAtStart = Contact.Item.PhoneNumber ?? string.Empty;
                value = AccessCode = _accessCodeAtStart = Contact.Item.AccessCode ?? string.Empty;

                Closed += ContactDetailsDialog_Closed;

                InitializeComponent();
                InitBase();
            }
            catch (Exception ex)
            {
                Common.MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        private void ContactDetailsDialog_Closed(object sender, EventArgs e)
        {
            // Reload is called on the contact item only when the wrapper reports changes and the
            // contact exists on the server.
            if (_contact.Changed)
            {
                if(_contact.Item.OnServer)
                    _contact.Item.Reload();
            }
        }

        #endregion

        #region Data Members

        #region Private

        /// <summary>
        /// Starting values captured in the constructor; SetEnablingStatusPrimaryButton compares the
        /// current values against them to decide whether anything changed.
        /// </summary>
        private readonly string _accessCodeAtStart;
        private readonly IMelvimexContactBook _book;
        /// <summary>
        /// _contact wraps the contact for display and change tracking, while _melvimexContact is
        /// the contact passed to the constructor, which Save uses for the server calls.
        /// </summary>
        private readonly MelvimexContactWrapper _contact;
        private readonly string _nameOrEmailOfContactAtStart;
        private readonly string _notificationLanguageAtStart;
        private readonly string _phoneNumberAtStart;
        private readonly IMelvimexRecipient _recipient;
        private readonly IMelvimexContact _melvimexContact;

        private string _accessCode;
        private string _nameOrEmailOfContact;
        private string _notificationLanguage;
        private string _phoneNumber;
        private bool _phoneValidationIsCorrect;

        #endregion

        #endregion

        #region Utils

        /// <summary>
        /// Maps a two-letter code to its localized name from the same resources as Languages. The
        /// parameter shadows the property of the same name. Null, whitespace or an unlisted code
        /// such as "ja" returns String.Empty.
        /// </summary>
        private string GetNotificationLanguageFromISO639(string NotificationLanguage)
        {
            if (!string.IsNullOrWhiteSpace(NotificationLanguage))
            {
                switch (NotificationLanguage)
                {
                    case "en":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguageEN_Text");
                    case "nl":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguageNL_Text");
                    case "de":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguageDE_Text");
                    case "es":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguageES_Text");
                    case "fr":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguageFR_Text");
                    case "it":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguageIT_Text");
                    case "pl":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePL_Text");
                    case "pt":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePT_Text");
                    case "sv":
                        return ResourceProvider.GetString("melvimexDraftBarNotifyLanguageSV_Text");
                }
            }
            return String.Empty;
        }

        #endregion

        #region Event Handlers

        private void PhoneValidation_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // The flag becomes true only when a validator exists, the number is non-empty and it
            // has no errors, so clearing the number always makes it false.
            if (PhoneValidation != null && !string.IsNullOrEmpty(PhoneNumber))
            {
                if (PhoneValidation.HasErrors)
                {
                    PhoneValidationIsCorrect = false;
                }
                else
                {
                    PhoneValidationIsCorrect = true;
                }
            }
            else
            {
                PhoneValidationIsCorrect = false;
            }
        }

        #endregion

        #region Button click handlers

        private async void Save_Button_Click(object sender, EventArgs e)
        {
            await _melvimexContact.CreateContactIfNotExistsAsync(Contact.Item.EmailAddress.Original);
            await _melvimexContact.Book.UpdateSecureEmailContactDetailsAsync(_melvimexContact);
            // The contact is created if missing and its secure email details are updated before
            // the two-factor fields are sent. The details are pushed again only if that update
            // reports success; otherwise a message box reports the failure.
            if (await _melvimexContact.UpdateContact2FADetailsAsync(NameOrEmailOfContact, NotificationLanguage, PhoneNumber, AccessCode))
            {
                await _melvimexContact.Book.UpdateSecureEmailContactDetailsAsync(_melvimexContact);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(ResourceProvider.GetString("melvimexCouldNotUpdateContactDetails_Text"), ResourceProvider.GetString("melvimexCouldNotUpdateContactDetails_Caption"));
            }

            // Close runs after both success and failure, so a failed save still ends the dialog.
            Close();
        }

        #endregion

        #region Utilities

        private void SetEnablingStatusPrimaryButton()
        {
            // Each comparison is ordinal string equality against the snapshot; adding and then
            // removing a character restores the original and counts as unchanged.
            bool isNotEqualTheInitialValueNameOrEmailOfContact = _nameOrEmailOfContactAtStart != NameOrEmailOfContact;
            bool isNotEqualTheInitialValueNotificationLanguage = _notificationLanguageAtStart != NotificationLanguage;
            bool isNotEqualTheInitialValueAccessCode = _accessCodeAtStart != AccessCode;
            bool isNotEqualTheInitialValuePhoneNumber = _phoneNumberAtStart != PhoneNumber;
            bool isChanged = isNotEqualTheInitialValueNameOrEmailOfContact || isNotEqualTheInitialValueNotificationLanguage || isNotEqualTheInitialValueAccessCode || isNotEqualTheInitialValuePhoneNumber;

            // True when the validator accepted the number or the number equals its starting value.
            // For example, a number that started empty and stays empty passes, but clearing a
            // starting "123" fails because validation is then false.
            bool isPhoneNumberEmptyOrPhoneNumberIsValid = PhoneValidationIsCorrect || _phoneNumberAtStart == PhoneNumber;

            // The button is enabled only when at least one field changed and the phone check
            // passes; an edit to another field is still blocked while a changed phone number fails
            // validation.
            if (isChanged && isPhoneNumberEmptyOrPhoneNumberIsValid)
            {
                PrimaryButtonIsEnabled = true;
            }
            else
            {
                PrimaryButtonIsEnabled = false;
            }
        }

        /// <summary>
        /// Compares the localized name against each language resource in turn and sets the matching
        /// code through the NotificationLanguage setter; a name matching none leaves the language
        /// as it was.
        /// </summary>
        private void SetNotificationLanguage(string language)
        {
            if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguageEN_Text"))
            {
                NotificationLanguage = "en";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguageNL_Text"))
            {
                NotificationLanguage = "nl";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguageDE_Text"))
            {
                NotificationLanguage = "de";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguageES_Text"))
            {
                NotificationLanguage = "es";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguageFR_Text"))
            {
                NotificationLanguage = "fr";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguageIT_Text"))
            {
                NotificationLanguage = "it";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePL_Text"))
            {
                NotificationLanguage = "pl";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguagePT_Text"))
            {
                NotificationLanguage = "pt";
            }
            else if (language == ResourceProvider.GetString("melvimexDraftBarNotifyLanguageSV_Text"))
            {
                NotificationLanguage = "sv";
            }
        }

        #endregion
    }
}
