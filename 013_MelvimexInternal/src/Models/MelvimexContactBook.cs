/*
 * Keeps a per-account cache of contacts keyed by email address and refreshes each contact's
 * secure-email details from the contacts API. GetContact creates or returns a cached entry and can
 * pass it to UpdateContact. UpdateContact caches unknown contacts and, when a contact needs an
 * update or the caller forces one, queues a fetch on "ContactQueue". The queued
 * UpdateSecureEmailContactDetailsAsync calls the email-by-address endpoint and copies the result
 * into the contact. When the account reports a login, contacts still flagged UpdateRequested are
 * re-queued with a forced update.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Contacts.Personal;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Common.Types;
using Melvimex.Communication.Api.Resources.Contacts.EmailByAddress;
using Melvimex.Http;
using ELogLevel = Melvimex.Common.Types.ELogLevel;
using GetResponse = Melvimex.Communication.Api.Resources.Contacts.EmailByAddress.GetResponse;

namespace Melvimex.Internal.Models
{
    public class MelvimexContactBook : MelvimexBase, IMelvimexContactBook
    {
        /// <summary>
        /// Every read and write of this cache locks on the dictionary itself, except the Count
        /// check in UpdateContacts.
        /// </summary>
        private readonly Dictionary<EmailAddress, IMelvimexContact> _contacts = new Dictionary<EmailAddress, IMelvimexContact>();
        public IMelvimexAccount Account { get; }

        public MelvimexContactBook(IMelvimexAccount account) : base()
        {
            Account = account;
            // This subscription is what lets a later login retry updates that are still pending.
            Account.PropertyChanged += Account_PropertyChanged;
        }


        /// <summary>
        /// Posts the address to the personal contacts endpoint; the response is not inspected and
        /// nothing is added to the cache.
        /// </summary>
        public async Task CreateNewContact(string emailAddress)
        {
            var response = await MelvimexCore.Get<IApiService>()
                .Request<PostResponse>(apiClient => apiClient.Contacts.Personal.Post(new PostRequestParameter { Email = emailAddress }), Account);
        }

        public IMelvimexContact GetContact(EmailAddress email, bool getSecureEmailDetails)
        {
            lock (_contacts)
            {
                // The first request for an address creates a contact owned by this book, and later
                // calls return that same instance.
                if (!_contacts.ContainsKey(email))
                {
                    _contacts[email] = new MelvimexContact(this, email);
                }

                var contact = _contacts[email];

                if (getSecureEmailDetails)
                {
                    // This runs while the lock is held, and UpdateContact takes the same lock
                    // again; a thread can re-enter a lock it already owns, and the API call itself
                    // runs later on the queue.
                    UpdateContact(contact, getSecureEmailDetails);
                }

                return contact;
            }
        }

        /// <summary>
        /// Returns null for a blank address or a non-OK response, otherwise the verification list
        /// from the email-by-address lookup; the cache is not touched.
        /// </summary>
        public async Task<IEnumerable<EntityVerification>> GetVerificationMethod(string email)
        {
            if (!string.IsNullOrWhiteSpace(email))
            {
                var getContactResponse = await MelvimexCore.Get<IApiService>()
                    .Request<GetResponse>(apiClient => apiClient.Contacts.EmailByAddress.Get(email), Account);

                if (getContactResponse.HasOKContent())
                {
                    return getContactResponse.ContentOK.Verifications.ToList();
                }
            }

            return null;
        }

        public void UpdateContact(IMelvimexContact contact, bool forceContactUpdate = false)
        {
            // A contact owned by another book is ignored, but a contact with no book is accepted
            // and cached here.
            if (contact.Book != null && contact.Book != this)
            {
                return;
            }

            lock (_contacts)
            {
                // If a different instance with the same address is already cached, the cached one
                // is kept; the passed contact is still updated but not stored.
                if (!_contacts.ContainsKey(contact.EmailAddress))
                {
                    _contacts[contact.EmailAddress] = contact;
                }
            }
            MelvimexCore.Get<ILogger>().LogMessage($"Deciding on updating contact '{contact.EmailAddress.ToDebugString()}'. NeedsUpdate: {contact.NeedsUpdate}. forceContactUpdate: {forceContactUpdate}", ELogLevel.Info);

            if (contact.NeedsUpdate || forceContactUpdate)
            {
                UpdateSecureEmailContactDetails(contact);
            }
        }

        /// <summary>
        /// UpdateRequested is set before the call and cleared only after a successful response is
        /// applied. An invalid address, a non-OK status or an exception leaves it true, so the next
        /// login retries it. Exceptions are logged, not rethrown.
        /// </summary>
        public async Task UpdateSecureEmailContactDetailsAsync(IMelvimexContact contact)
        {
            try
            {
                contact.UpdateRequested = true;
                if (contact.EmailAddress.IsValid)
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"UpdateContactDetailsAsync => Account: '{Account?.EmailAddress?.Canonical}'", ELogLevel.Info);

                    var response = await MelvimexCore.Get<IApiService>()
                        .Request<GetResponse>(apiClient => apiClient.Contacts.EmailByAddress.Get(contact.EmailAddress.Canonical), Account);

                    MelvimexCore.Get<ILogger>().LogMessage($"UpdateContactDetailsAsync => Result StatusCode: '{response?.StatusCode}'", ELogLevel.Info);

                    if (response.HasOKContent())
                    {
                        contact.SetFromResponse(new ContactResponse
                        {
                            Email = response.ContentOK.Email,
                            Organization = response.ContentOK.Organization,
                            Personal = response.ContentOK.Personal,
                            Profile = response.ContentOK.Profile,
                            Verifications = response.ContentOK.Verifications,
                        });

                        MelvimexCore.Get<ILogger>().LogMessage($"Updating contact details for {contact.EmailAddress.ToDebugString()}. Verifications count: {response.ContentOK.Verifications.Count}", ELogLevel.Info);

                        contact.UpdateRequested = false;
                    }
                    else
                    {
                        MelvimexCore.Get<ILogger>().LogMessage($"Cannot update contact details. API response is: {response.StatusCode}", ELogLevel.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, Account);
            }
        }

        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.LoginStatus)
            {
                if (Account?.IsLoggedIn ?? false)
                {
                    // The refresh runs through RunAndForget, so the event handler does not wait
                    // for it.
                    RunAndForget(() => { UpdateContacts(); });
                }
            }
        }

        private void UpdateSecureEmailContactDetails(IMelvimexContact contact)
        {
            _melvimexTaskScheduler.StartTaskOnQueue("ContactQueue", async () =>
            {
                await UpdateSecureEmailContactDetailsAsync(contact);
            }, contact.EmailAddress.Canonical);
            // The flag is also set here, so the contact counts as pending as soon as its fetch is
            // queued.
            contact.UpdateRequested = true;
        }

        private void UpdateContacts()
        {
            // This Count check runs outside the lock and only skips the work when the cache is
            // empty.
            if (_contacts?.Count > 0)
            {
                var contactsToUpdate = new List<IMelvimexContact>();
                lock (_contacts)
                {
                    // The copy is taken under the lock, so the UpdateContact calls below, which
                    // lock again, iterate a snapshot rather than the live dictionary.
                    contactsToUpdate.AddRange(_contacts.Values.Where(c => c.UpdateRequested));
                }
                contactsToUpdate.Map(c => UpdateContact(c, forceContactUpdate: true));
            }
        }
    }
}
