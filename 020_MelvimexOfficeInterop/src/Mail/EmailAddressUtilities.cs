/*
 * Resolves the SMTP address of the mailbox that owns an Outlook mail item, and turns
 * Exchange-style addresses into SMTP addresses. The owner lookup runs from the item's parent
 * folder to its store, then to the account whose delivery store matches. When the result is not a
 * usable SMTP address, it falls back to recipient resolution through the Outlook namespace. All
 * lookups share one cache, keyed by mail item EntryID, Exchange address string, StoreID or address
 * entry ID. Only values that passed validation are written to it. Failures are logged and come
 * back as empty strings, so callers get no exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using static Melvimex.ApplicationConstants;
using Melvimex.Mail;
using Melvimex.Office.Interop;

namespace Melvimex.Office.Interop.Mail {
	using Account = Microsoft.Office.Interop.Outlook.Account;
	using Accounts = Microsoft.Office.Interop.Outlook.Accounts;
	internal class EmailAddressUtilities : IEmailAddressUtilities {
		readonly IEmailAddressValidator _emailAddressValidator;
		/// <summary>
		/// Shared by every lookup below. Each kind of key (EntryID, StoreID, address entry ID, raw
		/// Exchange address) maps to a validated SMTP address.
		/// </summary>
		readonly IEmailAddressCacheProvider _cache;
		readonly IComObjectManager _com;
		readonly IOutlookApplication _outlookApplication;
		readonly ILogger<EmailAddressUtilities> _logger;


		public EmailAddressUtilities(
			IEmailAddressCacheProvider cache,
			IEmailAddressValidator emailAddressValidator,
			IComObjectManager comObjectManager,
			IOutlookApplication outlookApplication,
			ILogger<EmailAddressUtilities> logger) {

			_cache = cache;
			_emailAddressValidator = emailAddressValidator;
			_com = comObjectManager;
			_outlookApplication = outlookApplication;
			_logger = logger;
		}
		public EmailAddress GetEmailAddressOfOwner(MailItem mailItem, IEnumerable<string> listOwnerMustBeIn = null)
		{
			if (mailItem == null) {
				return null;
			}

			EmailAddress source = null;
			var senderEmailAddress = _cache.Get(mailItem.EntryID);
			if (!string.IsNullOrWhiteSpace(senderEmailAddress) && (listOwnerMustBeIn == null || !listOwnerMustBeIn.Any() || listOwnerMustBeIn.Contains(senderEmailAddress))) {
				source = EmailAddress.CreateValid(senderEmailAddress);
			} else {
				// GetSmtpAddressOfOwner never returns null, so ToLowerInvariant can be called
				// directly. The lower-cased result is what gets cached.
				senderEmailAddress = GetSmtpAddressOfOwner(mailItem, listOwnerMustBeIn).ToLowerInvariant();

				if (!string.IsNullOrWhiteSpace(senderEmailAddress)) {
					_cache.Set(mailItem.EntryID, senderEmailAddress);
					source = EmailAddress.CreateValid(senderEmailAddress);
				}
			}
			return source;
		}

		public bool IsValidEmailAddress(string emailAddress) {
			try {
				// Any exception from the validator counts as invalid. Exchange-form strings are
				// rejected even if the validator accepts them.
				return !string.IsNullOrWhiteSpace(emailAddress) && _emailAddressValidator.IsValid(emailAddress) && !IsExchangeEmail(emailAddress);
			} catch {
				return false;
			}
		}

		bool IsExchangeEmail(string emailAddress) {
			
			return emailAddress.StartsWith("/") || emailAddress.Contains("/o=") || emailAddress.Contains("/ou=") || emailAddress.Contains("/cn=");
		}

		string GetSmtpAddressOfOwner(MailItem mailItem, IEnumerable<string> listOwnerMustBeIn = null)
		{
			bool senderIsOwner = false;
			// The store address is lower-cased before the owner list check, so list entries are
			// compared in that form.
			string senderEmailAddress = EmailAddressOfMailStore(mailItem).ToLowerInvariant();

			if (string.IsNullOrWhiteSpace(senderEmailAddress)) {
				return string.Empty;
			}
			// A store address that is not plain SMTP is translated. That call may return null or
			// empty, which ends in an empty result below.
			if (!IsValidEmailAddress(senderEmailAddress)) {
				senderEmailAddress = GetSMTPAddressFromExchangeAddress(senderEmailAddress);
			}

			if (!string.IsNullOrWhiteSpace(senderEmailAddress)) {
				// A null or empty owner list accepts any resolved address. Otherwise the address
				// must be in the list, or the method returns an empty string.
				senderIsOwner = (listOwnerMustBeIn == null || !listOwnerMustBeIn.Any()) || listOwnerMustBeIn.Contains(senderEmailAddress);

				if (!senderIsOwner) {
					_logger.LogDebug("Email address found via its Exchange address, but was not in the provided list.");
				}
			}
			if (!senderIsOwner) {
				return string.Empty;
			}

			return senderEmailAddress ?? string.Empty;
		}

		string EmailAddressOfMailStore(MailItem mailItem) {
			try {
				// If the item's parent is not a MAPIFolder, the store delegate yields null and
				// GetMailAddressFromStore returns an empty string.
				MAPIFolder folder = mailItem.Parent as MAPIFolder;
				return _com.Managed(
					() => {
						return folder?.Store;
					}, GetMailAddressFromStore);
			} catch (System.Exception e) {
				_logger.LogError(e);

				return string.Empty;
			}
		}

		/// <summary>
		/// Attempts to translate the exchange address to an SMTP address
		/// </summary>
		/// <param name="exchangeAddressToConvert">This should be the Exchange type address, which can be recieved using Application.Recipient.Address. This will typically be the sender or email.</param>
		/// <returns>the SMTP string if one was found. Empty or null if nothing was found</returns>
		string GetSMTPAddressFromExchangeAddress(string exchangeAddressToConvert) {
			
			if (string.IsNullOrWhiteSpace(exchangeAddressToConvert)) {
				return null;
			}
			try {
				// Return values: a cached or already valid address is returned at once. Blank
				// input or an unexpected exception gives null. No valid translation gives an empty
				// string.
				string senderEmailAddress = _cache.Get(exchangeAddressToConvert);
				if (!string.IsNullOrEmpty(senderEmailAddress)) {
					return senderEmailAddress;
				} else if (IsValidEmailAddress(exchangeAddressToConvert)) {
					return exchangeAddressToConvert;
				}

				var finalEmailAddress = string.Empty;

				try {
					// First attempt: resolve the string to an AddressEntry and read its address.
					// Failures here are logged at debug level only, so the recipient-resolution
					// fallback can still run.
					finalEmailAddress = _com.Managed(
						() => GetAddressEntry(exchangeAddressToConvert),
						entry => GetMailAddressFromAddressEntry(entry));
				} catch (System.Exception e) {
					_logger.LogDebug(e, e.Message);
				}
				if (string.IsNullOrWhiteSpace(finalEmailAddress)) {
					finalEmailAddress = GetEmailAdressViaRecipientResolution(exchangeAddressToConvert);
				}

				if (string.IsNullOrWhiteSpace(finalEmailAddress)) {
					return string.Empty;
				}
				if (IsValidEmailAddress(finalEmailAddress)) {
					// Only a validated result is cached, keyed by the original Exchange string.
					_cache.Set(exchangeAddressToConvert, finalEmailAddress);
					return finalEmailAddress;
				} else {
					_logger.LogInformation("Found address '" + finalEmailAddress + "' for exchange string '" + exchangeAddressToConvert + "', but is not a valid address.");
					return string.Empty;
				}
			} catch (System.Exception e) {
				_logger.LogInformation(e, "Could not resolve exchange address.");
				return null;
			}
		}

		AddressEntry GetAddressEntry(string exchangeAddress)
		{
			try {
				// CreateRecipient does not resolve by itself. The AddressEntry is returned only
				// after Resolve succeeds, otherwise null.
				return _com.Managed(() => _outlookApplication.GetNameSpace().CreateRecipient(exchangeAddress),
					recipient => {
						if (recipient == null) return null;

						return recipient.Resolve() ? recipient.AddressEntry : null;
					});
			} catch (System.Exception e) {
				_logger.LogError(e);

				return null;
			}
		}

		string GetEmailAdressViaRecipientResolution(string addressToResolve)
		{
			try {

				// Fallback path: a new mail item is created and the address is added to its
				// recipients, so that Outlook's resolution rules apply. Each object in the chain
				// is handed to the next delegate.
				return _com.Managed(
				() => (MailItem) _outlookApplication.GetNameSpace().Application.CreateItem(OlItemType.olMailItem),
				mailItem => mailItem.Recipients,
				recipients => recipients.Add(addressToResolve),
				(Recipient recipient) => {
						bool recipientResolved = recipient.Resolve();
						if (!recipientResolved) {
							return string.Empty;
						}

						return _com.Managed(
							() => recipient.AddressEntry,
							entry => GetMapiProp(entry.MAPIOBJECT, 0x39FE001Eu));
					});
			} catch (System.Exception e) {
				_logger.LogError(e);

				return string.Empty;
			}
		}

		string GetMapiProp(object oMapiObject, uint uiPropertyTag)
		{
			if (oMapiObject == null) {
				return string.Empty;
			}

			var value = string.Empty;
			IntPtr spValue = IntPtr.Zero;
			IntPtr pUnknown = IntPtr.Zero;
			IntPtr pUnknownObject = IntPtr.Zero;

			try {
				// MAPI is initialised before any MAPI function below is called.
				Mapi.MAPIInitialize(IntPtr.Zero);
				pUnknown = Marshal.GetIUnknownForObject(oMapiObject);
				var iidIMAPIProp = new Guid("00020303-0000-0000-C000-000000000046");
				// A nonzero HRESULT means the object does not expose the interface with this IID,
				// so there is nothing to read.
				if (Marshal.QueryInterface(pUnknown, ref iidIMAPIProp, out pUnknownObject) != 0) {
					return string.Empty;
				}
				// The property value comes back in a MAPI-allocated buffer, which the finally
				// block frees with MAPIFreeBuffer.
				Mapi.HrGetOneProp(pUnknownObject, uiPropertyTag, out spValue, null);

				if (spValue == IntPtr.Zero) {
					return string.Empty;
				}
				var propertyValue = (Mapi.SPropValue) Marshal.PtrToStructure(spValue, typeof(Mapi.SPropValue));
				// The value field is read as a pointer to an ANSI string.
				value = Marshal.PtrToStringAnsi(new IntPtr(propertyValue.Value));
			} finally {
				// GetIUnknownForObject and QueryInterface each add a reference, so both pointers
				// are released separately.
				if (spValue != IntPtr.Zero) {
					Mapi.MAPIFreeBuffer(spValue, null);
				}
				if (pUnknownObject != (IntPtr)0) {
					Marshal.Release(pUnknownObject);
				}
				if (pUnknown != (IntPtr)0) {
					Marshal.Release(pUnknown);
				}
			}

			return value;
		}

		public string GetMailAddressFromStore(Store store) {
			if (store == null) {
				return string.Empty;
			}
			// Results are cached per StoreID, so the account loop runs only until one lookup
			// succeeds for a store.
			var result = _cache.Get(store.StoreID);
			if (!string.IsNullOrWhiteSpace(result)) {
				return result;
			}
			Accounts accounts = null;

			try {
				var nameSpace = store.Session;
				accounts = nameSpace.Accounts;
				// Outlook collections are indexed from 1, so the loop runs from 1 to Count
				// inclusive.
				for (var i = 1; i <= accounts.Count; i++) {
					Account account = null;
					Store deliveryStore = null;
					try {
						account = accounts[i];
						deliveryStore = account.DeliveryStore;
						// A store belongs to an account when the store is that account's delivery
						// store.
						if (store.StoreID == deliveryStore.StoreID) {								
							string emailAddress = GetMailAddressFromAccount(account);
							// The address is stored and returned in its canonical form. If
							// CreateValid rejects it, the result is empty and the loop goes on to
							// the next account.
							result = EmailAddress.CreateValid(emailAddress)?.Canonical ?? string.Empty;
							if (!string.IsNullOrWhiteSpace(result)) {
								_cache.Set(store.StoreID, result);
								return result;
							}

						}
					} catch (System.Exception e) {
						_logger.LogError(e);
					} finally {
						_com.Releaser.TryRelease(account);
						_com.Releaser.TryRelease(deliveryStore);
					}
				}
			} finally {
				_com.Releaser.TryRelease(accounts);
			}

			return string.Empty;
		}

		string GetMailAddressFromAccount(Account account)
		{
			var emailAddress = string.Empty;

			try {
				if (account == null) {
					return emailAddress;
				}

				// SmtpAddress is used only if it is valid. Otherwise the method falls back to the
				// account's CurrentUser address entry.
				if (!string.IsNullOrWhiteSpace(account.SmtpAddress)) {
					emailAddress = account.SmtpAddress;

					if (IsValidEmailAddress(emailAddress)) {
						return emailAddress;
					}
				}

				_logger.LogDebug("Outlook.Account.SmtpAddress is empty. Falling back to using Outlook.Account.CurrentUser to get the email address.");

				try {
					_com.Managed(
						() => account.CurrentUser,
						recipient => recipient.AddressEntry,
						entry => emailAddress = GetMailAddressFromAddressEntry(entry));
				} catch (System.Exception e) {
					_logger.LogError(e);
				}
				if (string.IsNullOrWhiteSpace(emailAddress)) {
					_logger.LogDebug("Could not get a valid email address for the Outlook.Account");
				}
			} catch (System.Exception e) {
				_logger.LogError(e);
			}

			return emailAddress;
		}

		string GetMailAddressFromAddressEntry(AddressEntry addressEntry)
		{
			if (addressEntry == null) return string.Empty;
			var smtpAddress = string.Empty;

			// An entry with a blank ID skips the cache, both here and when storing the result.
			if (!string.IsNullOrWhiteSpace(addressEntry.ID)) {
				smtpAddress = _cache.Get(addressEntry.ID);
				if (!string.IsNullOrWhiteSpace(smtpAddress)) {
					return smtpAddress;
				}
			}

			try {
				if (IsValidEmailAddress(addressEntry.Address)) {
					smtpAddress = addressEntry.Address;
				}
			} catch (System.Exception e) {
				_logger.LogDebug(e, e.Message);
			}

			// Exchange lookup order: the user's primary SMTP address, then the user's name if it
			// is itself a valid address. The distribution list is tried only when GetExchangeUser
			// returned a user with neither.
			if (string.IsNullOrWhiteSpace(smtpAddress)) {
				ExchangeUser exchangeUser = null;
				ExchangeDistributionList exchangeDistributionList = null;

				try {
					exchangeUser = addressEntry.GetExchangeUser();
					if (exchangeUser != null) {
						if (!string.IsNullOrWhiteSpace(exchangeUser.PrimarySmtpAddress)) {
							smtpAddress = exchangeUser.PrimarySmtpAddress;
						} else if (!string.IsNullOrEmpty(exchangeUser.Name) && IsValidEmailAddress(exchangeUser.Name)) {
							smtpAddress = exchangeUser.Name;
						} else {
							exchangeDistributionList = addressEntry.GetExchangeDistributionList();
							if (exchangeDistributionList != null && !string.IsNullOrEmpty(exchangeDistributionList.PrimarySmtpAddress)) {
								smtpAddress = exchangeDistributionList.PrimarySmtpAddress;
							}
						}
					}
				} catch (System.Exception e) {
					_logger.LogError(e);
				} finally {
					_com.Releaser.TryRelease(exchangeUser);
					_com.Releaser.TryRelease(exchangeDistributionList);
				}
			}
			// Last resort: read the address through the entry's PropertyAccessor.
			if (string.IsNullOrWhiteSpace(smtpAddress)) {
				try {

					_com.Managed(
						() => addressEntry.PropertyAccessor,
						propertyAccessor => smtpAddress = GetMailAddressFromPropertyAccessor(propertyAccessor));
				} catch (System.Exception e) {
					_logger.LogError(e);
				}
			}

			if (string.IsNullOrWhiteSpace(smtpAddress)) {
				return string.Empty;
			}
			// Every candidate, including the one read through PropertyAccessor, is validated again
			// before it is cached under the entry ID.
			if (IsValidEmailAddress(smtpAddress)) {
				if (addressEntry.ID != null) {
					_cache.Set(addressEntry.ID, smtpAddress);
				}
				return smtpAddress;
			} else {
				_logger.LogInformation("Found smtp address, but is not a valid email address");
				return string.Empty;
			}
		}

		string GetMailAddressFromPropertyAccessor(PropertyAccessor propertyAccessor)
		{
			try {
				// GetProperty may return a non-string. The as cast then yields null, which the
				// caller treats as blank.
				return propertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E") as string;
			} catch (System.Exception e) {
				_logger.LogError(e);
			}
			return string.Empty;
		}
	}
}
