/*
 * Keeps the recipient list of one outgoing message in step with address lists, conversation
 * participants and saved preferences, and raises change events and envelope revalidation when the
 * list changes. Recipients taken out of the list are kept in a dictionary keyed by address, so
 * adding the same address again reopens the earlier object instead of building a new one. Both add
 * helpers subscribe to the recipient's events, and RemoveRecipientImpl closes and unsubscribes.
 * The highly confidential flags compare the recipients' domains with a configured domain list that
 * is read again on every access.
 */
using Melvimex.Common.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Model;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Preferences;
using Melvimex.Recipients;
using Melvimex.Rules;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
    public class MelvimexMessageRecipients : MelvimexBase, Interfaces.IMelvimexMessageRecipients
    {
        /// <summary>
        /// True when every recipient's contact has data, and also true when there are no recipients
        /// at all.
        /// </summary>
        public bool AllRecipientDataLoaded => _recipients.All(r => r.Contact.HasData);

        private readonly Interfaces.IMelvimexMessageOutlookEmail _message;
        private readonly ICollection<Interfaces.IMelvimexRecipient> _recipients;
        /// <summary>
        /// Recipients that were removed, kept by address until AddRecipientImpl takes one back out
        /// for reuse.
        /// </summary>
        private readonly IDictionary<EmailAddress, Interfaces.IMelvimexRecipient> _removedRecipients;

        private IEnumerable<string> ConfidentialDomains =>
            SystemConfigurationFacade.CurrentValue.HighlyConfidentialDomains?.Split(new char[] { ';', ',' })
            .Select(s => s.Trim().ToLower().Replace("@", ""))
            .Where(s => s.Length > 0)
            ?? Enumerable.Empty<string>();

        private IEnumerable<string> RecipientDomains => _recipients.Select(r => r.Contact.EmailAddress.Domain);

        /// <summary>
        /// With an empty recipient list, any configured confidential domain is enough to make the
        /// message count as highly confidential.
        /// </summary>
        private bool NoRecipientsButHighlyConfidential => !RecipientDomains.Any() && ConfidentialDomains.Any();
        
        /// <summary>
        /// A "*" entry in the configured list marks every message, whatever its recipients.
        /// </summary>
        public bool AnyDomainIsConfidential => ConfidentialDomains.Contains("*");
        /// <summary>
        /// Needs at least one recipient, and every recipient domain must be listed. With recipients
        /// at a.com and b.com and only a.com configured, the result is false.
        /// </summary>
        public bool AllRecipientsAreConfidential => RecipientDomains.Any() && RecipientDomains.All(rd => ConfidentialDomains.Contains(rd.Trim().ToLower()));
        public bool ConsiderAsHighlyConfidential => AnyDomainIsConfidential || NoRecipientsButHighlyConfidential || AllRecipientsAreConfidential;
        public bool OnlyRequired { get; set; }

        /// <summary>
        /// Returns a new copy on each access, so the loops below that remove recipients do not
        /// enumerate the live list.
        /// </summary>
        public IReadOnlyList<Interfaces.IMelvimexRecipient> Recipients => _recipients.ToList().AsReadOnly();
        public IReadOnlyList<IMelvimexRecipient> GetRecipients() => Recipients;

        public List<string> RequiredRecipients { get; }

        public MelvimexMessageRecipients(Interfaces.IMelvimexMessageOutlookEmail message)
        {
            OnlyRequired = false;
            _recipients = new List<Interfaces.IMelvimexRecipient>();
            _removedRecipients = new Dictionary<EmailAddress, Interfaces.IMelvimexRecipient>();
            RequiredRecipients = new List<string>();

            _message = message;
        }

        /// <summary>
        /// Does nothing, not even revalidation, when the address is invalid or already present; the
        /// duplicate check compares the address only, not the recipient type.
        /// </summary>
        public void AddRecipient(EmailAddress emailAdress, bool updateRecipient, bool skipUpdate = false, RecipientType type = RecipientType.To)
        {
            if (emailAdress.IsValid && !Recipients.Any(r => r.Contact.EmailAddress == emailAdress))
            {
                Interfaces.IMelvimexRecipient melvimexRecipient = AddRecipientImpl(emailAdress, type, updateRecipient);

                // skipUpdate only suppresses the two events; the envelope is still revalidated
                // below.
                if (!skipUpdate && melvimexRecipient != null)
                {
                    OnPropertyChanged(EPropertyChanged.MelvimexMessageRecipients_RecipientsAdded, melvimexRecipient);
                    OnPropertyChanged(EPropertyChanged.MelvimexMessageRecipients_RecipientsChanged);
                }

                _message.Validation.RevalidateEnvelope();
            }
        }

        /// <summary>
        /// Empties the list directly, so the recipients are not parked in _removedRecipients and no
        /// events are raised.
        /// </summary>
        public void Clear() => _recipients.Clear();

        public Interfaces.IMelvimexRecipient Find(string email) => Recipients.FirstOrDefault(r => r.Contact.EmailAddress.Equals(email));

        public bool RecipientsInBCC() => Recipients.Any(r => r.RecipientType == RecipientType.BCC);
        
        /// <summary>
        /// Acts only on a recipient that is currently in the list; events and revalidation follow
        /// only when RemoveRecipientImpl reports success, which needs the recipient to be
        /// removable.
        /// </summary>
        public async Task RemoveRecipientAsync(Interfaces.IMelvimexRecipient recipient)
        {
            if (_recipients.Contains(recipient))
            {
                bool hasRemovedRecipient = await RemoveRecipientImpl(recipient);

                if (hasRemovedRecipient)
                {
                    _message.Validation.RevalidateEnvelope();

                    OnPropertyChanged(EPropertyChanged.MelvimexMessageRecipients_RecipientsRemoved, recipient);
                    OnPropertyChanged(EPropertyChanged.MelvimexMessageRecipients_RecipientsChanged);
                }
            }
        }

        public async Task RemoveRecipientAsync(EmailAddress email)
        {
            // Takes the first recipient with this address, whatever its type.
            var recipient = _recipients.FirstOrDefault(r => r.Contact.EmailAddress == email);
            if (recipient != null)
            {
                await RemoveRecipientAsync(recipient);
            }
        }

        public void MoveRecpientsToBCC()
        {
            // ToList takes the matches first, and only To and CC recipients change. The event
            // below is raised even when nothing was moved.
            foreach (var recipient in this.Recipients.Where(r => r.RecipientType == RecipientType.To || r.RecipientType == RecipientType.CC).ToList())
            {
                recipient.RecipientType = RecipientType.BCC;
            }

            OnPropertyChanged(EPropertyChanged.MelvimexMessageRecipients_RecipientsMovedToBCC);
        }

        /// <summary>
        /// Adds each participant that has a non-blank email not yet present, then drops every
        /// recipient whose address matches no participant. The participants sequence is enumerated
        /// several times, so it must give the same items on each pass.
        /// </summary>
        public void SetParticipants(IEnumerable<ConversationParticipant> participants)
        {
            bool hasPropertyChange = false;

            foreach (ConversationParticipant participant in participants)
            {
                if (!string.IsNullOrWhiteSpace(participant.Email) &&
                    !Recipients.Any(r => r.Contact.EmailAddress.Equals(participant.Email)) &&
                    null != AddRecipientImpl(participant))
                {
                    hasPropertyChange = true;
                }
            }

            var toRemove = _recipients.Where(r => !participants.Any(a => r.Contact.EmailAddress.Equals(a.Email))).ToList();
            foreach (Interfaces.IMelvimexRecipient recipient in toRemove)
            {
                // The removal task is not awaited. Its list removal happens only after the
                // recipient's Close finishes, so it may not show yet when the event below fires.
                // The flag is set even when the recipient is not removable and stays in the list.
                RemoveRecipientImpl(recipient).Forget();
                hasPropertyChange = true;
            }

            if (hasPropertyChange)
            {
                OnPropertyChanged(EPropertyChanged.MelvimexMessageRecipients_RecipientsChanged);
                _message.Validation.RevalidateEnvelope();
            }
        }

        public IEnumerable<EmailAddress> SetRecipients(IEnumerable<MelvimexAddresseeBase> addresses)
        {
            // Skips all work only when both the incoming list and the current recipients are
            // empty; a null list is treated as empty, so existing recipients are removed.
            addresses = addresses ?? Enumerable.Empty<MelvimexAddresseeBase>();
            if (addresses?.Count() > 0 || this.Recipients?.Count > 0)
            {
                bool hasPropertyChange = false;

                // UpdateRecipients runs inside the scope returned by StopPropertyUpdating; the
                // removal loop and the final event run after that scope is disposed.
                using (StopPropertyUpdating())
                {
                    hasPropertyChange = UpdateRecipients(addresses);
                }

                foreach (var recipient in this.Recipients
                                               .Where(r => !addresses.Any(a => a.EmailAddress == r.Contact.EmailAddress && a.AddresseeType == r.RecipientType))
                                               .ToList())
                {
                    RemoveRecipientImpl(recipient).Forget();
                    hasPropertyChange = true;
                }

                if (hasPropertyChange)
                {
                    // Monitoring is decided again only while it is off or the message is already
                    // highly confidential; otherwise the current setting stays.
                    if (!_message.MonitoringEnabled || _message.IsHighlyConfidentialMessage)
                    {
                        _message.SetMonitoring(MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldEnableMonitoring(_message),
                                               MelvimexCore.Get<IHighlyConfidentialDomainsRules>().ShouldAutoEnableSendingViaMelvimex(_message));
                    }

                    OnPropertyChanged(EPropertyChanged.MelvimexMessageRecipients_RecipientsChanged);
                    _message.Validation.RevalidateEnvelope();
                }
            }

            // The projection runs over the snapshot taken here, so later list changes do not
            // affect it.
            var recipients = this.Recipients.Select(r => r.Contact.EmailAddress);
            
            return recipients;
        }

        /// <summary>
        /// Skips recipients with invalid addresses. A blank full name becomes null, and access
        /// rights are sent only when the message goes out through Melvimex.
        /// </summary>
        public ICollection<Recipient> ToModel() => this.Recipients.Where(r => r.IsValidEmailAddress)
                .Select(r => new Recipient()
                {
                    Email = r.Contact.EmailAddress.Original,
                    FullName = string.IsNullOrWhiteSpace(r.Contact.FullName) ? null : r.Contact.FullName,
                    AccessRightSetup = _message.SendWithMelvimex ? r.AccessRightSetup : null,
                    Phonenumber = r.AccessPhoneNumber,
                    Language = r.Contact.NotificationLanguage,
                    RecipientType = ConvertRecipientType(r.RecipientType)
                }).ToList();


        /// <summary>
        /// Replaces the required list and all recipients with the saved ones. Existing recipients
        /// are cleared without events, and each saved entry goes through AddRecipientImpl, which
        /// can reuse a parked object. No events or revalidation follow.
        /// </summary>
        void IMelvimexRecipients.ApplyPreferences(MelvimexRecipientsModulePreferences preferences)
        {
            OnlyRequired = preferences.OnlyRequiered;

            RequiredRecipients.Clear();
            RequiredRecipients.AddRange(preferences.RequiredRecipients);

            _recipients.Clear();
            preferences.Recipients.Map(r =>
            {
                Interfaces.IMelvimexRecipient recipient = AddRecipientImpl(new EmailAddress(r.EmailAddress), r.RecipientType, false);
                recipient.AccessCode = r.AccessPassword;
                recipient.AccessPhoneNumber = r.AccessPhoneNumber;
                recipient.VerificationsId = r.VerificationId;
                recipient.IsLocked = r.IsLocked;
                recipient.IsRemovable = r.IsRemovable;
                recipient.VerificationsId = r.VerificationId;
            });
        }

        void IMelvimexRecipients.FillPreferences(MelvimexRecipientsModulePreferences preferences)
        {
            // Exceptions are logged and swallowed, so the preferences can end up partly filled,
            // for example with OnlyRequiered set but Recipients unchanged.
            try
            {
                preferences.OnlyRequiered = OnlyRequired;
                preferences.RequiredRecipients = RequiredRecipients.ToList();

                preferences.Recipients = Recipients.Select(r =>
                {
                    var rpref = new MelvimexRecipientPreferences();
                    (r as MelvimexRecipient)?.FillPreferences(rpref);
                    return rpref;
                }).ToList();
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }
        }

        /// <summary>
        /// Does no duplicate check; the callers do it. The type is always overwritten, even on a
        /// reused recipient.
        /// </summary>
        private Interfaces.IMelvimexRecipient AddRecipientImpl(EmailAddress emailAddress, RecipientType type, bool updateWithSecureEmailData)
        {
            Interfaces.IMelvimexRecipient melvimexRecipient;

            // A reused recipient is reopened with the update flag and its dictionary entry is
            // removed, so it can be taken back only once.
            if (_removedRecipients.ContainsKey(emailAddress))
            {
                melvimexRecipient = _removedRecipients[emailAddress];
                _removedRecipients.Remove(emailAddress);
                melvimexRecipient.ReOpen(updateWithSecureEmailData);
            }
            else
            {
                melvimexRecipient = new MelvimexRecipient(_message, emailAddress, updateWithSecureEmailData);
            }
            melvimexRecipient.RecipientType = type;

            melvimexRecipient.PropertyChanged += Recipient_PropertyChanged;
            _recipients.Add(melvimexRecipient);

            return melvimexRecipient;
        }

        /// <summary>
        /// Always builds a new recipient and never looks in _removedRecipients. The contact is
        /// passed to the account's contact book only when the message and the account are both
        /// non-null.
        /// </summary>
        private Interfaces.IMelvimexRecipient AddRecipientImpl(ConversationParticipant participant)
        {
            var melvimexRecipient = new MelvimexRecipient(_message, participant);
           
            _message?.Account?.ContactBook.UpdateContact(melvimexRecipient.Contact, true);
            melvimexRecipient.RecipientType = RecipientType.To;

            melvimexRecipient.PropertyChanged += Recipient_PropertyChanged;
            _recipients.Add(melvimexRecipient);

            return melvimexRecipient;
        }

        private ERecipientType ConvertRecipientType(RecipientType recipientType)
        {
            switch (recipientType)
            {
                case RecipientType.CC:
                    return ERecipientType.Cc;
                case RecipientType.BCC:
                    return ERecipientType.Bcc;
                case RecipientType.To:
                // Any value other than CC or BCC maps to To.
                default:
                    return ERecipientType.To;
            }
        }

        /// <summary>
        /// Only this one kind of recipient event is passed on; all others are ignored.
        /// </summary>
        private void Recipient_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Bubble up MelvimexRecipients_RecipientsChanged events
            if (e.ChangedProperty == EPropertyChanged.MelvimexRecipients_RecipientsChanged)
            {
                OnPropertyChanged(EPropertyChanged.MelvimexRecipients_RecipientsChanged);
            }
        }

        /// <summary>
        /// A recipient that is not removable is left in the list, still subscribed, and false is
        /// returned.
        /// </summary>
        private async Task<bool> RemoveRecipientImpl(Interfaces.IMelvimexRecipient recipient)
        {
            if (recipient.IsRemovable)
            {
                // Close is awaited before the handler is detached and the recipient leaves the
                // list.
                await (recipient as MelvimexRecipient)?.Close();

                recipient.PropertyChanged -= Recipient_PropertyChanged;
                
                if (_recipients.Remove(recipient))
                {
                    // Overwrites any recipient already parked under the same address.
                    _removedRecipients[recipient.Contact.EmailAddress] = recipient;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Canonical forms of invalid addresses that have already been logged, so each is reported
        /// once for the life of this object; the set is never cleared.
        /// </summary>
        private HashSet<string> _emailAddressesToHaveReportedErrorFor = new HashSet<string>();

        /// <summary>
        /// Returns true only when a recipient was added; updates to existing recipients do not set
        /// the flag. An exception for one address is logged and the loop moves on to the next.
        /// </summary>
        private bool UpdateRecipients(IEnumerable<MelvimexAddresseeBase> addresses)
        {
            bool requestUpdate = false;
            bool melvimexSend = _message.SendWithMelvimex;

            foreach (MelvimexAddresseeBase address in addresses)
            {
                try
                {
                    if (address.EmailAddress.IsValid)
                    {
                        Interfaces.IMelvimexRecipient recipient = Recipients.FirstOrDefault(rec => rec.Contact.EmailAddress == address.EmailAddress && rec.RecipientType == address.AddresseeType);
                        if (recipient == null)
                        {
                            recipient = AddRecipientImpl(address.EmailAddress, address.AddresseeType, melvimexSend);

                            if (recipient != null)
                            {
                                requestUpdate = true;
                            }
                        }
                        else if (melvimexSend)
                        {
                            // A contact update is requested when the contact has no data and none
                            // was requested yet, or when it is marked as needing one. The next
                            // verification change event is suppressed beforehand. In every other
                            // case the details are copied from the address instead.
                            if ((!recipient.Contact.HasData && !recipient.Contact.UpdateRequested) || recipient.Contact.NeedsUpdate)
                            {
                                recipient.Contact.SuppressVerificationChangeEventOnce = true;
                                _message.Account.ContactBook.UpdateContact(recipient.Contact, true);
                            }
                            else
                            {
                                UpdateRecipientDetails(recipient, address);
                            }
                        }
                    }

                    else if (!_emailAddressesToHaveReportedErrorFor.Contains(address.EmailAddress.Canonical))
                    {
                        _emailAddressesToHaveReportedErrorFor.Add(address.EmailAddress.Canonical);
                        
                        _melvimexLogReporter.LogMessage($"Invalid recipient addresses: '{ address.EmailAddress.Canonical}'", ELogLevel.Info);
                    }
                }
                catch (Exception ex)
                {
                    _melvimexLogReporter.LogException(ex);
                }
            }

            return requestUpdate;
        }

        private void UpdateRecipientDetails(Interfaces.IMelvimexRecipient recipient, MelvimexAddresseeBase address)
        {
            // The phone number is filled only when the recipient has none and the address has a
            // non-blank one, and it is trimmed first.
            if (string.IsNullOrWhiteSpace(recipient.AccessPhoneNumber) && !string.IsNullOrWhiteSpace(address.PhoneNumber))
            {
                recipient.AutoFilledPhone = true;
                recipient.AccessPhoneNumber = address.PhoneNumber.Trim();
            }

            // This flag is only ever set here, never cleared.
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
