/*
 * Models one recipient of a composed secure message: its contact, chosen verification method,
 * access code and access phone number. Setters that affect what is sent revalidate the message
 * envelope and raise property-changed events. Phone number changes start an asynchronous check
 * through the account's phone validation service. Contacts come from the account's contact book
 * when one exists, otherwise a bare contact is built from the address. Constructors subscribe to
 * the message's PropertyChanged, Close unsubscribes and ReOpen subscribes again, so those two
 * calls must alternate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Preferences;
using Melvimex.Recipients;
using IMelvimexContact = Melvimex.Internal.Models.Interfaces.IMelvimexContact;
using IMelvimexRecipient = Melvimex.Internal.Models.Interfaces.IMelvimexRecipient;

namespace Melvimex.Internal.Models
{
    public class MelvimexRecipient : MelvimexViolationBase, IMelvimexRecipient
    {
        /// <summary>
        /// Fallback list used when the contact has no verifications: a single email-type entry with
        /// an empty id. Each instance constructor assigns a new list to this shared field.
        /// </summary>
        private static IList<EntityVerification> _defaultVerifications;

        private string _accessCode;
        private string _accessPhoneNumber;
        private bool _canUseMelvimexAccessRight;
        private IMelvimexContact _contact;
        private string _phoneNumberFromAddressBook;
        private RecipientType _recipientType;
        private string _usersRegion;
        /// <summary>
        /// Tri-state: null while an asynchronous phone check is pending, otherwise the last result;
        /// it starts as false.
        /// </summary>
        private bool? _validPhoneNumber;
        private string _verificationsId;
        public string AccessCode
        {
            get { return _accessCode; }
            set
            {
                // A manual code change turns off automatic changes before the envelope is
                // revalidated.
                if (_accessCode != value)
                {
                    _accessCode = value;
                    CanAutoChange = false;
                    CanAutoChange = false;
                    Message.Validation.RevalidateEnvelope();
                    OnPropertyChanged(EPropertyChanged.ComposeRecipient);
                }
            }
        }

        public string AccessPhoneNumber
        {
            get { return _accessPhoneNumber; }
            set
            {
                if (_accessPhoneNumber != value)
                {
                    // The first value assigned while AutoFilledPhone is set is remembered as the
                    // address-book number. For example, null to "123" records "123"; a later "124"
                    // differs from it and clears AutoFilledPhone.
                    if (_accessPhoneNumber == null && AutoFilledPhone)
                    {
                        _phoneNumberFromAddressBook = value;
                    }

                    if (AutoFilledPhone && value != _phoneNumberFromAddressBook)
                    {
                        AutoFilledPhone = false;
                    }

                    _accessPhoneNumber = value;
                    // Starts validation; the result arrives later and raises its own change event
                    // through ValidPhoneNumber.
                    CheckValidPhoneNumber();

                    Message.Validation.RevalidateEnvelope();
                    OnPropertyChanged(EPropertyChanged.ComposeRecipient);
                }
            }
        }

        /// <summary>
        /// True for SMS, false for None, and true for every other type, including when no
        /// verification is selected.
        /// </summary>
        public bool AccessRightNotNone => SelectedVerification?.VerificationType == EVerificationType.Sms ? true : (SelectedVerification?.VerificationType == EVerificationType.None ? false : true);

        public ICollection<AccessRightSetup> AccessRightSetup
        {
            get
            {
                // An empty or blank id, such as the default entry's, yields an empty list. The
                // password is included only for input-requiring Password verifications, and the
                // phone only for SMS once it is validated as true. Reading this property also
                // starts a new phone check.
                if (!string.IsNullOrWhiteSpace(VerificationsId))
                {
                    List<AccessRightSetup> result = new List<AccessRightSetup>();
                    result.Add(new AccessRightSetup
                    {
                        Id = VerificationsId,
                        Password = RequiresPassword ? EffectiveAccessPassword : null,
                        Phonenumber = RequiresPhonenumber && ValidPhoneNumber == true ? AccessPhoneNumber : null,
                        AccessType = EAccessRightType.SetupAccessRight
                    });
                    CheckValidPhoneNumber();

                    return result;
                }

                return new List<AccessRightSetup>();
            }
        }

        public bool AutoFilledPhone { get; set; }

        public bool CanAutoChange { get; set; }

        /// <summary>
        /// Whether this recipient can use the melvimex access right.
        /// </summary>
        public bool CanUseMelvimexAccessRight => Verifications?.Any(x => x.VerificationType == EVerificationType.Melvimex) ?? false;

        public IMelvimexContact Contact
        {
            get { return _contact; }
            set
            {
                // Moves the handler from the old contact to the new one, so only the current
                // contact's verification changes are forwarded.
                if (_contact != value)
                {
                    if (_contact != null)
                    {
                        _contact.PropertyChanged -= Contact_PropertyChanged;
                    }

                    _contact = value;
                    if (_contact != null)
                    {
                        _contact.PropertyChanged += Contact_PropertyChanged;
                    }

                    OnPropertyChanged(EPropertyChanged.ComposeRecipient_Contact);
                }
            }
        }

        public Melvimex.Recipients.IMelvimexContact GetContact()
        {
            return Contact;
        }

        public string EffectiveAccessPassword => AccessCode;

        public bool IsLocked { get; set; }

        public bool IsRemovable { get; set; }

        /// <summary>
        /// Trims the canonical address and matches it case-insensitively; Contact and its address
        /// must be non-null.
        /// </summary>
        public bool IsValidEmailAddress => Regex.IsMatch(Contact.EmailAddress.Canonical.Trim(), @"^([!#-'*+\/-9=?A-Z^-~-]+(\.[!#-'*+\/-9=?A-Z^-~-]+)*)@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$", RegexOptions.IgnoreCase);


        public RecipientType RecipientType
        {
            get { return _recipientType; }
            set
            {
                if (_recipientType != value)
                {
                    _recipientType = value;
                    OnPropertyChanged(EPropertyChanged.ComposeConversation_Recipient_RecipientType);
                }
            }
        }

        /// <summary>
        /// Precondition: SelectedVerification must be non-null; the same holds for
        /// RequiresPhonenumber.
        /// </summary>
        public bool RequiresPassword => SelectedVerification.RequiresUserInput && SelectedVerification.VerificationType == EVerificationType.Password;

        public bool RequiresPhonenumber => SelectedVerification.RequiresUserInput && SelectedVerification.VerificationType == EVerificationType.Sms;

        /// <summary>
        /// Matches on the computed VerificationsId, so the fallback choice is used when no stored
        /// id matches.
        /// </summary>
        public EntityVerification SelectedVerification => Verifications.FirstOrDefault(c => c.Id == VerificationsId);

        public string SelectedVerificationDescription => SelectedVerification?.Name ?? "No security set";

        public bool TriedAutoFilledPhone { get; set; }

        public string UsersRegion
        {
            get { return _usersRegion; }
            set
            {
                if (_usersRegion != value)
                {
                    _usersRegion = value;
                    Message.Validation.RevalidateEnvelope();
                    OnPropertyChanged(EPropertyChanged.ComposeRecipient);
                }
            }
        }

        /// <summary>
        /// Delegates to ValidAccessCodeCheck, which requires a non-blank code shorter than 72
        /// characters: 71 characters pass, 72 fail.
        /// </summary>
        public bool ValidAccessCode => ValidAccessCodeCheck(AccessCode);

        public bool? ValidPhoneNumber
        {
            get { return _validPhoneNumber; }
            private set
            {
                if (_validPhoneNumber != value)
                {
                    _validPhoneNumber = value;
                    OnPropertyChanged(EPropertyChanged.ComposeRecipient);
                }
            }
        }

        /// <summary>
        /// A locked message always counts as valid. A blank id, such as the default entry's, is
        /// invalid. SMS needs a phone confirmed as true, so a pending check (null) fails. Other
        /// input-requiring types pass only as Password with a valid code. Types needing no input
        /// pass.
        /// </summary>
        public bool ValidSecurity
        {
            get
            {
                if (Message.IsLocked)
                {
                    return true;
                }

                if (!string.IsNullOrWhiteSpace(VerificationsId))
                {
                    EntityVerification verification = SelectedVerification;
                    if (verification.RequiresUserInput)
                    {
                        if (verification.VerificationType == EVerificationType.Sms)
                        {
                            return ValidPhoneNumber == true;
                        }

                        return verification.VerificationType == EVerificationType.Password && ValidAccessCodeCheck(EffectiveAccessPassword);
                    }

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Requires a non-null Contact; it falls back to the shared default list when the contact
        /// has none.
        /// </summary>
        public IList<EntityVerification> Verifications => Contact.Verifications ?? _defaultVerifications;

        public bool IsEmailVerificationSelected => SelectedVerification?.VerificationType == EVerificationType.Email;

        public string VerificationsId
        {
            get
            {
                // Fallback order: the stored id if it is still offered, then the SMS entry when a
                // phone number is present, then the first no-input entry if email verification is
                // the configured default, then the first entry. Example: the stored id is gone and
                // a phone is set, so the SMS id is returned. The stored field itself is not
                // changed.
                if (Verifications.Any(v => v.Id == _verificationsId))
                {
                    return _verificationsId;
                }
                if (!string.IsNullOrWhiteSpace(AccessPhoneNumber))
                {
                    string id = Verifications.FirstOrDefault(v => v.VerificationType == EVerificationType.Sms)?.Id;
                    if (!string.IsNullOrEmpty(id))
                    {
                        return id;
                    }
                }
                if (SystemConfigurationFacade.CurrentValue.UseEmailVerificationAsDefault)
                {
                    string id = Verifications.FirstOrDefault(v => !v.RequiresUserInput)?.Id;
                    if (!string.IsNullOrEmpty(id))
                    {
                        return id;
                    }
                }

                return Verifications.FirstOrDefault()?.Id;
            }
            set
            {
                if (_verificationsId != value)
                {
                    _verificationsId = value;
                    OnPropertyChanged(EPropertyChanged.ComposeRecipient);
                }
            }
        }

        public MelvimexRecipient(IMelvimexMessageOutlookEmail message) : base(message)
        {
            // Resets state for the new instance: no phone is confirmed yet, and a blank id lets
            // the getter's fallback chain choose.
            _defaultVerifications = new List<EntityVerification> { new EntityVerification { Id = string.Empty, Name = "...", Description = "", VerificationType = EVerificationType.Email } };
            _validPhoneNumber = false;
            _canUseMelvimexAccessRight = true;
            _verificationsId = string.Empty;
            _usersRegion = string.Empty;

            CanAutoChange = true;
            IsLocked = false;
            IsRemovable = true;
        }

        /// <summary>
        /// Used to create recipients.
        /// </summary>
        public MelvimexRecipient(IMelvimexMessageOutlookEmail message, EmailAddress email, bool updateWithSecureEmailData) : this(message)
        {
            // Paired with the unsubscribe in Close; without it, IncludeSecure changes would not
            // refresh the contact.
            Message.PropertyChanged += Message_PropertyChanged;
            UpdateContact(email, updateWithSecureEmailData);
        }

        /// <summary>
        /// Used to create recipients.
        /// </summary>
        public MelvimexRecipient(IMelvimexMessageOutlookEmail message, ConversationParticipant participant) : this(message)
        {
            Message.PropertyChanged += Message_PropertyChanged;
            UpdateContact(new EmailAddress(participant.Email), false, participant.FullName, participant.Picture);
        }

        public static bool ValidAccessCodeCheck(string password)
        {
            return !string.IsNullOrWhiteSpace(password) && password.Length > 0 && password.Length < 72;
        }

        public override async Task Close()
        {
            Message.PropertyChanged -= Message_PropertyChanged;
            // Replacing the contact through the setter detaches the handler from the contact-book
            // contact, leaving a bare contact with the same address.
            Contact = new MelvimexContact(Contact.EmailAddress);
            await base.Close();
        }

        /// <summary>
        /// Selects the first email-type verification; if there is none, the current choice stays.
        /// </summary>
        public void DoNotUseAccessRight()
        {
            EntityVerification verification = Verifications.FirstOrDefault(v => v.VerificationType == EVerificationType.Email);
            if (verification != null)
            {
                VerificationsId = verification.Id;
            }
        }

        /// <summary>
        /// Used as an extension for easier calling of parent functions.
        /// </summary>
        public async Task RemoveFromMessageAsync()
        {
            if (Message != null)
            {
                await Message.Recipients.RemoveRecipientAsync(this);
            }
        }

        public void ReOpen(bool updateWithSecureEmailData)
        {
            base.ReOpen();
            // Resubscribes after Close; calling it without a preceding Close would attach the
            // handler twice.
            Message.PropertyChanged += Message_PropertyChanged;

            EmailAddress email = Contact.EmailAddress;
            // Without a contact book, the bare contact left by Close stays in place.
            if (Message?.Account?.ContactBook != null)
            {
                Contact = Message.Account.ContactBook.GetContact(email, updateWithSecureEmailData);
                UpdateContact(email, updateWithSecureEmailData);
            }
            CheckValidPhoneNumber();
        }

        public override string ToString()
        {
            return "{" +
                        $"email: {(Contact == null || Contact.EmailAddress == null ? "<null>" : Contact.EmailAddress.Original)}" +
                    "}";
        }

        internal void FillPreferences(MelvimexRecipientPreferences preferences)
        {
            preferences.AccessPassword = AccessCode;
            preferences.AccessPhoneNumber = AccessPhoneNumber;
            // Saves the raw field rather than the computed getter, so a fallback choice is not
            // persisted.
            preferences.VerificationId = _verificationsId;
            preferences.EmailAddress = Contact.EmailAddress.Original;
            preferences.FullName = Contact.FullName;
            preferences.IsLocked = IsLocked;
            preferences.IsRemovable = IsRemovable;
            preferences.RecipientType = RecipientType;
        }

        private void CheckValidPhoneNumber()
        {
            string temp = AccessPhoneNumber;
            // With no message, no account or a null number, the result is false immediately;
            // otherwise the check runs in the background without being awaited.
            if (Message != null && Message.Account != null && temp != null)
            {
                RunAndForget(() => CheckValidPhoneNumberImpl());
            }
            else
            {
                ValidPhoneNumber = false;
            }
        }

        private async Task<bool?> CheckValidPhoneNumberImpl()
        {
            // Captures the number before awaiting. Example: "12" is checked, the user types "123",
            // and the "12" result arrives later; it is discarded because "12" no longer matches.
            string temp = AccessPhoneNumber;
            if (Message != null && Message.Account != null)
            {
                // Marks the check as pending, which makes ValidSecurity report false until it
                // finishes.
                ValidPhoneNumber = null;
                PhoneValidationResult result = await Message.Account.PhoneValidation.CheckValidPhoneNumberAsync(temp, UsersRegion);
                if (temp == AccessPhoneNumber)
                {
                    ValidPhoneNumber = result.IsValid;
                    if (result.IsValid)
                    {
                        // Stores the detected region, which goes through the UsersRegion setter
                        // and revalidates the envelope.
                        UsersRegion = result.Region;
                    }
                }
            }
            return ValidPhoneNumber;
        }

        private void Contact_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.MelvimexContact_Verifications)
            {
                OnPropertyChanged(EPropertyChanged.ComposeRecipient);
            }
        }

        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only while the message is active; toggling IncludeSecure reloads the contact
            // with secure data and rechecks the phone.
            if (Message.IsActive)
            {
                EPropertyChanged changedProperty = e.ChangedProperty;
                if (changedProperty == EPropertyChanged.ComposeMessage_IncludeSecure && Contact != null)
                {
                    UpdateContact(Contact.EmailAddress, true);
                }
            }
        }

        private void UpdateContact(EmailAddress email, bool updateWithSecureEmailData, string fullName = null, string picture = null)
        {
            IMelvimexContact contact = null;
            // The contact book's entry is preferred; fullName and picture apply only to the bare
            // contact built when no book entry is available.
            if (Message?.Account?.ContactBook != null)
            {
                contact = Message.Account.ContactBook.GetContact(email, updateWithSecureEmailData);
            }
            Contact = contact ?? new MelvimexContact(email)
            {
                FullName = fullName,
                PictureURL = picture
            };
            // The phone is rechecked only when secure data was requested.
            if (updateWithSecureEmailData)
            {
                CheckValidPhoneNumber();
            }
        }
    }
}
