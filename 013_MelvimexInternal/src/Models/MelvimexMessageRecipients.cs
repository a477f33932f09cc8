/*
 * Keeps the recipient list of one outgoing message in step with the mail client's addressees,
 * conversation participants and saved preferences. Recipients can be added, removed, moved to BCC
 * or rebuilt in bulk. Removed ones are parked by address so that adding the same address again
 * restores the earlier object. Most changes that alter the list end by revalidating the message
 * envelope and raising a Receiversupdated notification. The highly confidential flags compare
 * recipient domains with the configured domain list, and SetRecipients uses them to decide whether
 * monitoring is switched on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Preferences;
using Melvimex.Recipients;
using Melvimex.Rules;
using IMelvimexRecipient = Melvimex.Internal.Models.Interfaces.IMelvimexRecipient;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Holds recipients for a single message, which is passed in at construction and used for
    /// validation, monitoring, account lookups and the SendWithMelvimex switch.
    /// </summary>
    public class MelvimexMessageRecipients : MelvimexBase, IMelvimexMessageRecipients
    {
        /// <summary>
        /// Owning message; every revalidation and monitoring change goes through it.
        /// </summary>
        private readonly IMelvimexMessageOutlookEmail _message;
        /// <summary>
        /// Active recipients, with no two sharing an address when added through AddRecipient or
        /// SetParticipants; SetRecipients keys on address plus type.
        /// </summary>
        private readonly ICollection<IMelvimexRecipient> _recipients;
        /// <summary>
        /// Recipients taken out of the active list, keyed by address, kept so a re-add can ReOpen
        /// the same object with its earlier state.
        /// </summary>
        private readonly IDictionary<EmailAddress, IMelvimexRecipient> _removedRecipients;
        /// <summary>
        /// Canonical forms of invalid addresses already logged, so each one is reported once for
        /// the lifetime of this object.
        /// </summary>
        private readonly HashSet<string> _emailAddressesToHaveReportedErrorFor = new HashSet<string>();

        /// <summary>
        /// True for an empty list, since All over no items holds.
        /// </summary>
        public bool AllRecipientDataLoaded => _recipients.All(r => r.Contact.HasData);

        private IEnumerable<string> ConfidentialDomains => 
            SystemConfigurationFacade.CurrentValue.HighlyConfidentialDomains?
                .Split(new char[] { ';', ',' })?.Select(s => s.Trim().ToLower().Replace("@", ""))?.Where(s => s.Length > 0) ?? Enumerable.Empty<string>();

        /// <summary>
        /// Computed fresh on each access from the current list, one domain per recipient,
        /// duplicates kept.
        /// </summary>
        private IEnumerable<string> RecipientDomains => _recipients.Select(r => r.Contact.EmailAddress.Domain);

        /// <summary>
        /// True only when the message has no recipients yet but at least one confidential domain is
        /// configured.
        /// </summary>
        private bool NoRecipientsButHighlyConfidential => !RecipientDomains.Any() && ConfidentialDomains.Any();

        /// <summary>
        /// A "*" entry in the configured list marks every domain as confidential.
        /// </summary>
        public bool AnyDomainIsConfidential => ConfidentialDomains.Contains("*");
        /// <summary>
        /// Requires at least one recipient, and every recipient domain (trimmed and lowercased)
        /// must appear in the configured list; one outside domain makes it false.
        /// </summary>
        public bool AllRecipientsAreConfidential => RecipientDomains.Any() && RecipientDomains.All(rd => ConfidentialDomains.Contains(rd.Trim().ToLower()));

        /// <summary>
        /// Any one of the three conditions is enough to treat the message as highly confidential.
        /// </summary>
        public bool ConsiderAsHighlyConfidential => AnyDomainIsConfidential || NoRecipientsButHighlyConfidential || AllRecipientsAreConfidential;

        public bool OnlyRequired { get; set; } = false;
        /// <summary>
        /// Returns a new list copy on each call, so callers can iterate it while the underlying
        /// list changes.
        /// </summary>
        public IReadOnlyList<IMelvimexRecipient> Recipients => _recipients.ToList().AsReadOnly();
        public IReadOnlyList<Melvimex.Recipients.IMelvimexRecipient> GetRecipients() => Recipients;
        /// <summary>
        /// Replaced wholesale by ApplyPreferences; each entry is created with type To.
        /// </summary>
        public List<RequiredRecipient> RequiredRecipients { get; }

        public MelvimexMessageRecipients(IMelvimexMessageOutlookEmail message)
        {
            _recipients = new List<IMelvimexRecipient>();
            _removedRecipients = new Dictionary<EmailAddress, IMelvimexRecipient>();
            RequiredRecipients = new List<RequiredRecipient>();
            _message = message;
        }

        /// <summary>
        /// Ignores invalid addresses and addresses already present under any type. With skipUpdate
        /// the two change notifications are skipped, but the envelope is still revalidated.
        /// </summary>
        public void AddRecipient(EmailAddress emailAdress, bool updateRecipient, bool skipUpdate = false, RecipientType type = RecipientType.To)
        {
            if (emailAdress.IsValid && !Recipients.Any(r => r.Contact.EmailAddress == emailAdress))
            {
                IMelvimexRecipient recipient = AddRecipientImpl(emailAdress, type, updateRecipient);
                if (!skipUpdate && recipient != null)
                {
                    OnPropertyChanged(EPropertyChanged.RecipientAdded, recipient, null);
                    OnPropertyChanged(EPropertyChanged.Receiversupdated, null, null);
                }
                _message.Validation.RevalidateEnvelope();
            }
        }

        /// <summary>
        /// Empties only the active list: the removed-recipient store is left as is and no
        /// notification or revalidation happens.
        /// </summary>
        public void Clear()
        {
            _recipients.Clear();
        }

        /// <summary>
        /// Returns null when no recipient matches.
        /// </summary>
        public IMelvimexRecipient Find(string email)
        {
            return Recipients.FirstOrDefault(r => r.Contact.EmailAddress.Equals(email));
        }

        public bool RecipientsInBCC()
        {
            return Recipients.Any(r => r.RecipientType == RecipientType.BCC);
        }

        /// <summary>
        /// Does nothing for recipients not in the list. Notifications and revalidation happen only
        /// when RemoveRecipientImpl reports success, so a recipient that is not removable stays and
        /// no event fires.
        /// </summary>
        public async Task RemoveRecipientAsync(IMelvimexRecipient recipient)
        {
            if (_recipients.Contains(recipient))
            {
                bool removed = await RemoveRecipientImpl(recipient);
                if (removed)
                {
                    _message.Validation.RevalidateEnvelope();
                    OnPropertyChanged(EPropertyChanged.RecipientRemoved, recipient, null);
                    OnPropertyChanged(EPropertyChanged.Receiversupdated, null, null);
                }
            }
        }

        /// <summary>
        /// Looks up the first recipient with that address, whatever its type, and removes it
        /// through the overload above.
        /// </summary>
        public async Task RemoveRecipientAsync(EmailAddress email)
        {
            IMelvimexRecipient recipient = _recipients.FirstOrDefault(r => r.Contact.EmailAddress == email);
            if (recipient != null)
            {
                await RemoveRecipientAsync(recipient);
            }
        }

        /// <summary>
        /// Every To and CC recipient becomes BCC; the switch notification is raised even when
        /// nothing changed.
        /// </summary>
        public void MoveRecpientsToBCC()
        {
            foreach (IMelvimexRecipient recipient in Recipients.Where(r => r.RecipientType == RecipientType.To || r.RecipientType == RecipientType.CC).ToList())
            {
                recipient.RecipientType = RecipientType.BCC;
            }
            OnPropertyChanged(EPropertyChanged.RecipientsSwitchedToBlindCarbonCopy, null, null);
        }

        /// <summary>
        /// Makes the list match the participants: missing ones are added as To recipients and
        /// recipients with no matching participant are removed.
        /// </summary>
        public void SetParticipants(IEnumerable<ConversationParticipant> participants)
        {
            bool modified = false;

            // Participants with a blank email, or an address already in the list, are skipped.
            foreach (ConversationParticipant participant in participants)
            {
                if (!string.IsNullOrWhiteSpace(participant.Email)
                    && !Recipients.Any(r => r.Contact.EmailAddress.Equals(participant.Email))
                    && AddRecipientImpl(participant) != null)
                {
                    modified = true;
                }
            }

            // Removals start without being awaited, and modified is set for each one started,
            // whatever RemoveRecipientImpl later returns.
            foreach (IMelvimexRecipient recipient in _recipients.Where(r => !participants.Any(a => r.Contact.EmailAddress.Equals(a.Email))).ToList())
            {
                RemoveRecipientImpl(recipient).Forget();
                modified = true;
            }

            if (modified)
            {
                OnPropertyChanged(EPropertyChanged.Receiversupdated, null, null);
                _message.Validation.RevalidateEnvelope();
            }
        }

        /// <summary>
        /// Synchronises the list with the addressees, matching on both address and type, and
        /// returns the resulting addresses. With no addresses and no recipients, the method returns
        /// at once with an empty result.
        /// </summary>
        public IEnumerable<EmailAddress> SetRecipients(IEnumerable<MelvimexAddresseeBase> addresses)
        {
            // A null argument counts as an empty set, so a null call removes every removable
            // recipient.
            addresses = addresses ?? Enumerable.Empty<MelvimexAddresseeBase>();
            if (addresses?.Count() > 0 || Recipients?.Count > 0)
            {
                bool modified = false;
                // Additions and refreshes run inside the disposable scope from
                // StopPropertyUpdating; the scope ends before the removals and notifications
                // below.
                using (StopPropertyUpdating())
                {
                    modified = UpdateRecipients(addresses);
                }

                foreach (IMelvimexRecipient recipient in _recipients.Where(r => !addresses.Any(a => a.EmailAddress == r.Contact.EmailAddress && a.AddresseeType == r.RecipientType)).ToList())
                {
                    RemoveRecipientImpl(recipient).Forget();
                    modified = true;
                }

                if (modified)
                {
                    // Monitoring is only recalculated when it is off or the message is already
                    // highly confidential, so monitoring that is on for a message that is not
                    // highly confidential is left unchanged.
                    if (!_message.MonitoringEnabled || _message.IsHighlyConfidentialMessage)
                    {
                        _message.SetMonitoring(
                            MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldEnableMonitoring(_message),
                            MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldAutoEnableSendingViaMelvimex(_message));
                    }

                    OnPropertyChanged(EPropertyChanged.Receiversupdated, null, null);
                    _message.Validation.RevalidateEnvelope();
                }
            }
            return Recipients.Select(r => r.Contact.EmailAddress);
        }

        public ICollection<Recipient> ToModel()
        {
            // Invalid addresses are left out. Access rights are sent only when sending through
            // Melvimex, and a blank full name becomes null.
            return Recipients.Where(r => r.IsValidEmailAddress).Select(r => new Recipient()
            {
                Email = r.Contact.EmailAddress.Original,
                FullName = string.IsNullOrWhiteSpace(r.Contact.FullName) ? null : r.Contact.FullName,
                AccessRightSetup = _message.SendWithMelvimex ? r.AccessRightSetup : null,
                Phonenumber = r.AccessPhoneNumber,
                Language = r.Contact.NotificationLanguage,
                RecipientType = ConvertRecipientType(r.RecipientType)
            }).ToList();
        }

        /// <summary>
        /// Replaces the list from saved preferences without raising notifications or revalidating.
        /// The earlier recipients are cleared without being closed, unsubscribed or moved to the
        /// removed store.
        /// </summary>
        void IMelvimexRecipients.ApplyPreferences(MelvimexRecipientsModulePreferences preferences)
        {
            OnlyRequired = preferences.OnlyRequiered;
            RequiredRecipients.Clear();
            RequiredRecipients.AddRange(preferences.RequiredRecipients.Select(email => new RequiredRecipient(email, RecipientType.To)));

            _recipients.Clear();
            preferences.Recipients.Map(r =>
            {
                // Restored recipients are created without the secure email data update, then
                // receive their saved access code, phone, verification id and lock/removable
                // flags.
                var rec = AddRecipientImpl(new EmailAddress(r.EmailAddress), r.RecipientType, false);
                rec.AccessCode = r.AccessPassword;
                rec.AccessPhoneNumber = r.AccessPhoneNumber;
                rec.VerificationsId = r.VerificationId;

                rec.IsLocked = r.IsLocked;
                rec.IsRemovable = r.IsRemovable;
                rec.VerificationsId = r.VerificationId;
            }
            );
        }

        /// <summary>
        /// Only recipients that are MelvimexRecipient instances write their settings; any other
        /// kind yields an empty preferences entry. Any exception is logged, and the preferences may
        /// then be only partly filled.
        /// </summary>
        void IMelvimexRecipients.FillPreferences(MelvimexRecipientsModulePreferences preferences)
        {
            try
            {
                preferences.OnlyRequiered = OnlyRequired;
                preferences.RequiredRecipients = RequiredRecipients.Select(r => r.Email).ToList();
                preferences.Recipients = Recipients.Select(r =>
                {
                    MelvimexRecipientPreferences pref = new MelvimexRecipientPreferences();
                    (r as MelvimexRecipient)?.FillPreferences(pref);
                    return pref;
                }).ToList();
            }
            catch (Exception ex) { _melvimexLogReporter.LogException(ex, ELogLevel.Error); }
        }

        /// <summary>
        /// Does not check for duplicates: callers check the address first, or address and type in
        /// UpdateRecipients.
        /// </summary>
        private IMelvimexRecipient AddRecipientImpl(EmailAddress emailAddress, RecipientType type, bool updateWithSecureEmailData)
        {
            IMelvimexRecipient recipient;
            // A previously removed address is brought back with its earlier state through ReOpen.
            // The dictionary entry is dropped, and a later removal stores it again.
            if (_removedRecipients.ContainsKey(emailAddress))
            {
                recipient = _removedRecipients[emailAddress];
                _removedRecipients.Remove(emailAddress);
                recipient.ReOpen(updateWithSecureEmailData);
            }
            else
            {
                recipient = new MelvimexRecipient(_message, emailAddress, updateWithSecureEmailData);
            }

            // The type is set on both paths, so a restored recipient takes the new type and not
            // its old one.
            recipient.RecipientType = type;
            // Subscribes so that recipient monitoring changes are forwarded; RemoveRecipientImpl
            // unsubscribes.
            recipient.PropertyChanged += Recipient_PropertyChanged;
            _recipients.Add(recipient);
            return recipient;
        }

        /// <summary>
        /// Always creates a new To recipient, bypassing the removed store. Its contact is refreshed
        /// through the account contact book when the message has an account.
        /// </summary>
        private IMelvimexRecipient AddRecipientImpl(ConversationParticipant participant)
        {
            MelvimexRecipient recipient = new MelvimexRecipient(_message, participant);
            if (_message?.Account != null)
            {
                _message.Account.ContactBook.UpdateContact(recipient.Contact, true);
            }
            recipient.RecipientType = RecipientType.To;
            recipient.PropertyChanged += Recipient_PropertyChanged;
            _recipients.Add(recipient);
            return recipient;
        }

        /// <summary>
        /// To and any value not listed map to Recipient.
        /// </summary>
        private ERecipientType ConvertRecipientType(RecipientType recipientType)
        {
            switch (recipientType)
            {
                case RecipientType.CC:
                    return ERecipientType.CarbonCopy;

                case RecipientType.BCC:
                    return ERecipientType.BlindCarbonCopy;

                case RecipientType.To:
                default:
                    return ERecipientType.Recipient;
            }
        }

        /// <summary>
        /// Forwards only monitoring-state changes from individual recipients; all other recipient
        /// events are ignored here.
        /// </summary>
        private void Recipient_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.MonitoringStateChanged)
            {
                OnPropertyChanged(EPropertyChanged.MonitoringStateChanged, null, null);
            }
        }

        /// <summary>
        /// Returns false for recipients that are not removable. Otherwise it closes the recipient
        /// first, unsubscribes, then stores it by address for a later re-add, replacing any entry
        /// already stored for that address.
        /// </summary>
        private async Task<bool> RemoveRecipientImpl(IMelvimexRecipient recipient)
        {
            if (recipient.IsRemovable)
            {
                await (recipient as MelvimexRecipient)?.Close();
                recipient.PropertyChanged -= Recipient_PropertyChanged;
                if (_recipients.Remove(recipient))
                {
                    _removedRecipients[recipient.Contact.EmailAddress] = recipient;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds missing address/type pairs and refreshes existing ones; returns true only when a
        /// recipient was added. Each address has its own try/catch, so one failure is logged and
        /// the rest are still processed.
        /// </summary>
        private bool UpdateRecipients(IEnumerable<MelvimexAddresseeBase> addresses)
        {
            bool modified = false;
            // Read once for the whole pass; it also decides whether new recipients get the secure
            // email data update.
            bool sendWithMelvimex = _message.SendWithMelvimex;
            foreach (MelvimexAddresseeBase address in addresses)
            {
                try
                {
                    if (address.EmailAddress.IsValid)
                    {
                        IMelvimexRecipient existingRecipient = Recipients.FirstOrDefault(rec => rec.Contact.EmailAddress == address.EmailAddress && rec.RecipientType == address.AddresseeType);
                        if (existingRecipient == null)
                        {
                            existingRecipient = AddRecipientImpl(address.EmailAddress, address.AddresseeType, sendWithMelvimex);
                            if (existingRecipient != null)
                            {
                                modified = true;
                            }
                        }
                        else if (sendWithMelvimex)
                        {
                            // The contact is refreshed when it has no data and no refresh is
                            // pending, or when it is flagged as needing one. Otherwise only the
                            // phone and type details are merged.
                            if ((!existingRecipient.Contact.HasData && !existingRecipient.Contact.UpdateRequested) || existingRecipient.Contact.NeedsUpdate)
                            {
                                // Set just before the contact book update, so that update raises
                                // no verification change event.
                                existingRecipient.Contact.SuppressVerificationChangeEventOnce = true;
                                _message.Account.ContactBook.UpdateContact(existingRecipient.Contact, true);
                            }
                            else
                            {
                                UpdateRecipientDetails(existingRecipient, address);
                            }
                        }
                    }
                    else if (!_emailAddressesToHaveReportedErrorFor.Contains(address.EmailAddress.Canonical))
                    {
                        // Recorded before logging, so later passes with the same canonical address
                        // stay quiet.
                        _emailAddressesToHaveReportedErrorFor.Add(address.EmailAddress.Canonical);
                        _melvimexLogReporter.LogMessage($"Invalid recipient addresses: '{address.EmailAddress.Canonical}'", ELogLevel.Debug);
                    }
                }
                catch (Exception ex)
                {
                    _melvimexLogReporter.LogException(ex, ELogLevel.Error);
                }
            }

            return modified;
        }

        /// <summary>
        /// Fills in details without overwriting what the user set: a phone is copied only when the
        /// recipient has none, trimmed, and flagged as auto-filled. Example: " 0123 " with an empty
        /// AccessPhoneNumber becomes "0123".
        /// </summary>
        private void UpdateRecipientDetails(IMelvimexRecipient recipient, MelvimexAddresseeBase address)
        {
            if (!string.IsNullOrWhiteSpace(address.PhoneNumber) && string.IsNullOrWhiteSpace(recipient.AccessPhoneNumber))
            {
                recipient.AutoFilledPhone = true;
                recipient.AccessPhoneNumber = address.PhoneNumber.Trim();
            }
            if (address.TriedToGetPhoneFromOutlookContacts)
            {
                recipient.TriedAutoFilledPhone = true;
            }
            if (recipient.RecipientType != address.AddresseeType)
            {
                recipient.RecipientType = address.AddresseeType;
            }
        }
    }
}
