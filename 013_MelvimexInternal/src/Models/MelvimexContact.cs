/*
 * Holds the client-side copy of one address-book contact. It starts with only an email address and
 * is filled from a server ContactResponse by SetFromResponse, which also marks it as loaded and
 * present on the server. Most setters raise a PropertyChanged event only when the value actually
 * changes, so the UI refreshes through MelvimexBase. Reload and CreateContactIfNotExistsAsync
 * delegate to the owning contact book. UpdateContact2FADetailsAsync reads the personal contact
 * from the API, merges in the supplied fields, and writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Contacts.Personal.ContactByUuid;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;

namespace Melvimex.Internal.Models
{
	public class MelvimexContact : MelvimexBase, IMelvimexContact
	{
		private string _accessCode;
		private EmailAddress _emailAddress;
		private string _fullName;
		private string _identifier;
		private DateTimeOffset? _lastUpdated;
		private string _notificationLanguage;
		private bool _onServer;
		private ContactResponse _originalContact;
		private string _phoneNumber;
		private string _pictureURL;
		private List<EntityVerification> _verifications;

		public string AccessCode
		{
			get => _accessCode;
			set
			{
				if (_accessCode != value)
				{
					_accessCode = value;
					OnPropertyChanged(EPropertyChanged.AccessCode);
				}
			}
		}
		public IMelvimexContactBook Book { get; set; }
		public EmailAddress EmailAddress
		{
			get => _emailAddress;

			set
			{
				if (_emailAddress != value)
				{
					_emailAddress = value;
					OnPropertyChanged(EPropertyChanged.EmailAddress);
				}
			}
		}
		public string FullName
		{
			get => _fullName;
			set
			{
				if (_fullName != value)
				{
					_fullName = value;
					OnPropertyChanged(EPropertyChanged.FullName);
				}
			}
		}
		/// <summary>
		/// True once SetFromResponse has run at least once, because only that method sets
		/// _lastUpdated.
		/// </summary>
		public bool HasData => _lastUpdated != null;
		public string Identifier
		{
			get => _identifier;
			set
			{
				if (_identifier != value)
				{
					_identifier = value;
					OnPropertyChanged(EPropertyChanged.Identifier);
				}
			}
		}
		public bool NeedsUpdate
		{
			get
			{
				// Contacts that were never loaded never report NeedsUpdate; a loaded one does once
				// it is older than ContactUpdateInterval.
				return HasData && (_lastUpdated == null || (DateTimeOffset.Now - _lastUpdated.Value > Melvimex.Common.Resources.ContactUpdateInterval));
			}
		}
		public string NotificationLanguage
		{
			get => _notificationLanguage;
			set
			{
				// Unlike the other setters, this one raises no change event.
				if (_notificationLanguage != value)
				{
					_notificationLanguage = value;
				}
			}
		}
		public bool OnServer
		{
			get => _onServer;
			set
			{
				if (_onServer != value)
				{
					_onServer = value;
					OnPropertyChanged(EPropertyChanged.OnServer);
				}
			}
		}
		public ContactResponse OriginalContact
		{
			get => _originalContact;
			set
			{
				if (_originalContact != value)
				{
					_originalContact = value;
					OnPropertyChanged(EPropertyChanged.Original);
				}
			}
		}
		public string PersonalContactId
		{
			get; private set;
		}
		public string PhoneNumber
		{
			get => _phoneNumber;
			set
			{
				if (_phoneNumber != value)
				{
					_phoneNumber = value;
					OnPropertyChanged(EPropertyChanged.PhoneNumber);
				}
			}
		}
		public string PhoneNumberMasked
		{
			get
			{
				// Keeps the first four and the last two characters. For example, "+4512345678" (11
				// characters) becomes "+451*****78". Numbers of seven characters or fewer, or
				// blank ones, give an empty string.
				if (!string.IsNullOrWhiteSpace(_phoneNumber) && _phoneNumber.Length > 7)
				{
					string leftPart = _phoneNumber.Substring(0, 4);
					string rightPart = _phoneNumber.Substring(_phoneNumber.Length - 2, 2);
					string mask = new string('*', _phoneNumber.Length - leftPart.Length - rightPart.Length);
					return leftPart + mask + rightPart;
				}

				return string.Empty;
			}
		}
		public string PictureURL
		{
			get => _pictureURL;
			set
			{
				if (_pictureURL != value)
				{
					_pictureURL = value;
					OnPropertyChanged(EPropertyChanged.PictureURL);
				}
			}
		}
		public bool UpdateRequested { get; set; }

		public IList<EntityVerification> Verifications
		{
			get => _verifications;
			set
			{
				var newVerifications = value;
				// True when both the old and the new lists are null or empty, so there is nothing
				// to replace.
				bool eitherNull = (newVerifications == null || newVerifications.Count == 0) && (_verifications == null || _verifications.Count == 0);
				// Checks containment by Id in both directions, so it is true when both lists hold
				// the same set of Ids, whatever their order or duplicates. For example, {1,2}
				// replaced by {2,1} is skipped, while {1,2} replaced by {1} is stored.
				bool objectVerificationsAreSuperset = _verifications != null && newVerifications != null && newVerifications.All(v => _verifications.Any(_v => _v.Id == v.Id)) && _verifications.All(_v => newVerifications.Any(v => v.Id == _v.Id));

				if (eitherNull || objectVerificationsAreSuperset)
					return;

				// Stores a private copy, so later changes to the caller's list do not affect this
				// contact.
				_verifications = newVerifications.ToList();

				// The suppression flag is used up only by an assignment that actually changes the
				// list; skipped assignments leave it set.
				if (SuppressVerificationChangeEventOnce == false)
					OnPropertyChanged(EPropertyChanged.Verifications);
				else
					SuppressVerificationChangeEventOnce = false; // revert to original
			}
		}

		public bool SuppressVerificationChangeEventOnce { get; set; }

		public MelvimexContact(IMelvimexContactBook book, EmailAddress email)
		{
			_lastUpdated = null;
			UpdateRequested = false;
			// Assigned through the property setter, so a change event is raised during
			// construction.
			EmailAddress = email;
			Book = book;
		}

		public MelvimexContact(EmailAddress email) : this(null, email)
		{ }

		public async Task CreateContactIfNotExistsAsync(string emailAddress)
		{
			// PersonalContactId is filled only by SetFromResponse when the response has a Personal
			// section; until then, a contact is created through the book.
			if (PersonalContactId == null)
			{
				await Book.CreateNewContact(emailAddress);
			}
		}

		public void Reload(bool forceContactUpdate = false)
		{
			// Without a book this does nothing.
			if (Book != null)
				Book.UpdateContact(this, forceContactUpdate);
		}

		public void SetFromResponse(ContactResponse response)
		{
			// Update local state
			_lastUpdated = DateTimeOffset.Now;
			OriginalContact = response;
			// Update visible state
			if (response.Profile != null)
			{
				// Profile, then Personal, then Organization are applied in that order, so later
				// sections win. Profile and Personal keep the current value when a field is null.
				FullName = response.Profile.FullName ?? FullName;
				PictureURL = response.Profile.Picture;
			}

			if (response.Personal != null)
			{
				PersonalContactId = response.Personal.Id;
				FullName = response.Personal.FullName ?? FullName;
				Identifier = response.Personal.Identifier ?? Identifier;
				PhoneNumber = response.Personal.Phonenumber ?? PhoneNumber;
				AccessCode = response.Personal.AccessRightPassword ?? AccessCode;
				NotificationLanguage = response.Personal.Language ?? NotificationLanguage;
			}

			if (response.Organization != null)
			{
				// Organization values are assigned as they come, null included, replacing anything
				// set by the Profile or Personal sections.
				FullName = response.Organization.FullName;
				Identifier = response.Organization.Identifier;
				PhoneNumber = response.Organization.Phonenumber;
				AccessCode = response.Organization.AccessRightPassword;
			}
			// A response without verifications assigns an empty list. Through the setter, this
			// clears an existing list but raises no event if the list was already empty.
			Verifications = response.Verifications?.ToList() ?? new List<EntityVerification>();

			// Set last, so subscribers that react to OnServer see the rest of the fields already
			// filled in.
			OnServer = true;
		}

		public async Task<bool> UpdateContact2FADetailsAsync(string fullName = "", string notificationLanguage = "", string phoneNumber = "", string accessCode = "")
		{
			if (!string.IsNullOrWhiteSpace(PersonalContactId))
			{
				// Reads the current server copy first, so that fields not supplied keep their
				// server values in the update that follows.
				var response = await MelvimexCore.Get<IApiService>().Request(api => api.Contacts.Personal.ContactByUuid.Get(PersonalContactId), Book.Account);
				if (response.HasOKContent())
				{
					// Blank or whitespace arguments mean "keep the server value", so this method
					// cannot clear a field. The Identifier is always taken from the server.
					string newPhoneNumber = !string.IsNullOrWhiteSpace(phoneNumber) ? phoneNumber : response.ContentOK.Personal.Phonenumber;
					string newAccessCode = !string.IsNullOrWhiteSpace(accessCode) ? accessCode : response.ContentOK.Personal.AccessRightPassword;
					string newFullName = !string.IsNullOrWhiteSpace(fullName) ? fullName : response.ContentOK.Personal.FullName;
					string newNotificationLanguage = !string.IsNullOrWhiteSpace(notificationLanguage) ? notificationLanguage : response.ContentOK.Personal.Language;
					var updateResponse = await MelvimexCore.Get<IApiService>().Request(api => api.Contacts.Personal.ContactByUuid.Put(PersonalContactId, new PutRequestParameter()
					{
						Phonenumber = newPhoneNumber,
						AccessRightPassword = newAccessCode,
						FullName = newFullName,
						Identifier = response.ContentOK.Personal.Identifier,
						Language = newNotificationLanguage
					}), Book.Account);
					// Local properties change only after the server accepted the update; otherwise
					// the contact is left as it was.
					if (updateResponse.IsOK)
					{
						PhoneNumber = newPhoneNumber;
						AccessCode = newAccessCode;
						FullName = newFullName;
						NotificationLanguage = newNotificationLanguage;
					}
					return updateResponse.IsOK;
				}
			}
			// Reached when the contact has no PersonalContactId or the read request did not return
			// OK content.
			return false;
		}
	}
}
