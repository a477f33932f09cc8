/*
 * Resolves SMTP email addresses from Outlook stores, accounts, address entries and Exchange-style
 * address strings, keeping the results in three process-wide dictionaries. A store lookup finds
 * the account whose delivery store matches and asks that account for its address. An account
 * without an SMTP address falls back to its current user's address entry. An address entry is
 * tried through its own address, then the Exchange user or distribution list, then a MAPI
 * property. Exchange strings that no entry can resolve go through a throwaway mail item's
 * recipient resolution. Each COM object taken along the way is handed to ReleaserUtils in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Utils;
using Melvimex.Mail;
using Melvimex.OfficePlugin;
using Melvimex.OfficePlugin.Utils;
using Exception = System.Exception;
using ExchangeDistributionList = Microsoft.Office.Interop.Outlook.ExchangeDistributionList;
using ExchangeUser = Microsoft.Office.Interop.Outlook.ExchangeUser;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	[Obsolete("Use IEmailAddressUtilities instead.")]
	public static class EmailAddressUtils
	{
		/// <summary>
		/// Store ID to canonical address; filled only by GetMailAddress(Store), and only with
		/// non-blank values, so a store that fails to resolve is looked up again on every call.
		/// </summary>
		private static readonly Dictionary<string, string> _cachedEmailAddressesByStoreId = new Dictionary<string, string>();

		/// <summary>
		/// Exchange address string to SMTP address; only values that passed IsValidEmailAddress are
		/// stored, so failed lookups are retried on every call.
		/// </summary>
		private static readonly Dictionary<string, string> _cachedEmailAddressesByExchangeAddress = new Dictionary<string, string>();

		/// <summary>
		/// Address entry ID to SMTP address; entries are added only after the final validation in
		/// GetMailAddress(AddressEntry).
		/// </summary>
		private static readonly Dictionary<string, string> _cachedStmpAddressesByAddressEntryId = new Dictionary<string, string>();

		/// <summary>
		/// Returns the cached address for the store, or scans session.Accounts for the account
		/// whose DeliveryStore has the same StoreID; returns empty for a null store or when no
		/// account yields a non-blank canonical address.
		/// </summary>
		public static string GetMailAddress(Store store)
		{
			if (store == null)
			{
				return string.Empty;
			}
			_cachedEmailAddressesByStoreId.TryGetValue(store.StoreID, out var storeAddress);
			if (!string.IsNullOrWhiteSpace(storeAddress))
			{
				return storeAddress;
			}
			NameSpace session = null;
			Microsoft.Office.Interop.Outlook.Accounts accounts = null;
			Microsoft.Office.Interop.Outlook.Account account = null;
			Store deliveryStore = null;
			try
			{
				session = store.Session;
				accounts = session.Accounts;
				// Outlook collections are 1-based, so the loop runs from 1 to Count inclusive.
				for (int i = 1; i <= accounts.Count; i++)
				{
					// An exception from one account is logged and the scan moves on to the next
					// account instead of ending the lookup.
					try
					{
						account = accounts[i];
						deliveryStore = account.DeliveryStore;
						if (store.StoreID == deliveryStore.StoreID)
						{
							string mailAddress = GetMailAddress(account);
							// The raw account address is normalised through EmailAddress before it
							// is cached and returned.
							storeAddress = EmailAddress.CreateValid(mailAddress).Canonical ?? string.Empty;
							if (!string.IsNullOrWhiteSpace(storeAddress))
							{
								_cachedEmailAddressesByStoreId[store.StoreID] = storeAddress;
								return storeAddress;
							}
						}
					}
					catch (Exception exception)
					{
						MelvimexCore.Get<ILogger>().LogException(exception);
					}
					finally
					{
						ReleaserUtils.TryRelease(account);
						ReleaserUtils.TryRelease(deliveryStore);
					}
				}
			}
			finally
			{
				ReleaserUtils.TryRelease(account);
				ReleaserUtils.TryRelease(deliveryStore);
				ReleaserUtils.TryRelease(accounts);
				ReleaserUtils.TryRelease(session);
			}
			return string.Empty;
		}

		/// <summary>
		/// Prefers Account.SmtpAddress; when that is blank and fallBackToCurrentUser is set, it
		/// resolves the account's CurrentUser recipient through its address entry instead; returns
		/// empty when neither gives an address, and logs exceptions rather than throwing.
		/// </summary>
		public static string GetMailAddress(Microsoft.Office.Interop.Outlook.Account account, bool fallBackToCurrentUser = true)
		{
			string result = string.Empty;
			try
			{
				if (!string.IsNullOrWhiteSpace(account?.SmtpAddress))
				{
					result = account.SmtpAddress;
				}
				if (string.IsNullOrWhiteSpace(account?.SmtpAddress) && fallBackToCurrentUser)
				{
					MelvimexCore.Get<ILogger>().LogMessage("Outlook.Account.SmtpAddress is empty. Falling back to using Outlook.Account.CurrentUser to get the email address.", ELogLevel.Info);
					Recipient recipient = null;
					try
					{
						Recipient currentUser = account?.CurrentUser;
						result = GetMailAddress(currentUser);
					}
					catch (Exception exception2)
					{
						MelvimexCore.Get<ILogger>().LogException(exception2);
					}
					finally
					{
						ReleaserUtils.TryRelease(recipient);
					}
				}
				if (string.IsNullOrWhiteSpace(result))
				{
					MelvimexCore.Get<ILogger>().LogMessage("Could not get a valid email address for the Outlook.Account", ELogLevel.Info);
				}
			}
			catch (Exception exception3)
			{
				MelvimexCore.Get<ILogger>().LogException(exception3);
			}
			return result;
		}

		/// <summary>
		/// Return contract: null for blank input or an unexpected exception, empty when nothing
		/// valid is found, otherwise a validated address; input that is already a valid email
		/// address is returned as is without being cached.
		/// </summary>
		public static string GetSMTPAddressFromExchangeAddress(string exchangeAddressToConvert)
		{
			if (string.IsNullOrWhiteSpace(exchangeAddressToConvert))
			{
				return null;
			}
			try
			{
				if (_cachedEmailAddressesByExchangeAddress.ContainsKey(exchangeAddressToConvert))
				{
					return _cachedEmailAddressesByExchangeAddress[exchangeAddressToConvert];
				}
				if (GeneralUtils.IsValidEmailAddress(exchangeAddressToConvert))
				{
					return exchangeAddressToConvert;
				}
				AddressEntry entry = null;
				string addressEntry = string.Empty;
				try
				{
					// First attempt: look the string up as an address entry; a failure here is
					// logged at Debug level only because recipient resolution is still tried next.
					entry = AddressEntryUtils.GetAddressEntry(exchangeAddressToConvert);
					addressEntry = GetMailAddress(entry);
				}
				catch (Exception exception)
				{
					MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Debug);
				}
				finally
				{
					ReleaserUtils.TryRelease(entry);
				}
				if (string.IsNullOrWhiteSpace(addressEntry))
				{
					addressEntry = GetEmailAdressViaRecipientResolution(exchangeAddressToConvert);
				}
				if (string.IsNullOrWhiteSpace(addressEntry))
				{
					return string.Empty;
				}
				// A resolved value that fails validation is logged and reported as empty, and it
				// is not cached.
				if (GeneralUtils.IsValidEmailAddress(addressEntry))
				{
					_cachedEmailAddressesByExchangeAddress[exchangeAddressToConvert] = addressEntry;
					return addressEntry;
				}
				MelvimexCore.Get<ILogger>().LogMessage("Found address '" + addressEntry + "' for exchange string '" + exchangeAddressToConvert + "', but is not a valid address", ELogLevel.Error);
				return string.Empty;
			}
			catch (Exception exception2)
			{
				MelvimexCore.Get<ILogger>().LogError("Could not resolve exchange address", exception2);
				return null;
			}
		}

		/// <summary>
		/// Tries sources in order until one gives a non-blank value: the ID cache, entry.Address if
		/// it is a valid email address, the Exchange user's PrimarySmtpAddress, the user's Name if
		/// it is a valid email address, the distribution list's PrimarySmtpAddress, and finally the
		/// property accessor; the result is validated again before it is cached or returned.
		/// </summary>
		public static string GetMailAddress(AddressEntry entry)
		{
			if (entry == null)
			{
				return string.Empty;
			}
			string text = string.Empty;
			if (!string.IsNullOrWhiteSpace(entry.ID))
			{
				// TryGetValue sets text to null on a miss; the blank checks below treat that the
				// same as empty.
				_cachedStmpAddressesByAddressEntryId.TryGetValue(entry.ID, out text);
				if (!string.IsNullOrWhiteSpace(text))
				{
					return text;
				}
			}
			try
			{
				if (GeneralUtils.IsValidEmailAddress(entry.Address))
				{
					text = entry.Address;
				}
			}
			catch (Exception exception)
			{
				MelvimexCore.Get<ILogger>().LogException(exception, ELogLevel.Debug);
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				ExchangeUser exchangeUser = null;
				ExchangeDistributionList exchangeDistributionList = null;
				try
				{
					exchangeUser = entry.GetExchangeUser();
					if (exchangeUser != null)
					{
						if (!string.IsNullOrWhiteSpace(exchangeUser.PrimarySmtpAddress))
						{
							text = exchangeUser.PrimarySmtpAddress;
						}
						else if (!string.IsNullOrEmpty(exchangeUser.Name) && GeneralUtils.IsValidEmailAddress(exchangeUser.Name))
						{
							text = exchangeUser.Name;
						}
						else
						{
							exchangeDistributionList = entry.GetExchangeDistributionList();
							if (exchangeDistributionList != null && !string.IsNullOrEmpty(exchangeDistributionList.PrimarySmtpAddress))
							{
								text = exchangeDistributionList.PrimarySmtpAddress;
							}
						}
					}
				}
				catch (Exception exception2)
				{
					MelvimexCore.Get<ILogger>().LogException(exception2);
				}
				finally
				{
					ReleaserUtils.TryRelease(exchangeUser);
					ReleaserUtils.TryRelease(exchangeDistributionList);
				}
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				PropertyAccessor propertyAccessor = null;
				try
				{
					propertyAccessor = entry.PropertyAccessor;
					text = GetMailAddress(propertyAccessor);
				}
				catch (Exception exception3)
				{
					MelvimexCore.Get<ILogger>().LogException(exception3);
				}
				finally
				{
					ReleaserUtils.TryRelease(propertyAccessor);
				}
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				return string.Empty;
			}
			if (GeneralUtils.IsValidEmailAddress(text))
			{
				// Entries with a null ID still return their address but are not cached, since a
				// null dictionary key would throw.
				if (entry.ID != null)
				{
					_cachedStmpAddressesByAddressEntryId[entry.ID] = text;
				}
				return text;
			}
			MelvimexCore.Get<ILogger>().LogMessage("Found smtp address, but is not a valid email address", ELogLevel.Error);
			return string.Empty;
		}

		private static string GetMailAddress(Recipient recipient)
		{
			string result = string.Empty;
			AddressEntry addressEntry = null;
			try
			{
				addressEntry = recipient.AddressEntry;
				result = GetMailAddress(addressEntry);
			}
			catch (Exception exception)
			{
				MelvimexCore.Get<ILogger>().LogException(exception);
			}
			finally
			{
				ReleaserUtils.TryRelease(addressEntry);
			}
			return result;
		}

		/// <summary>
		/// Creates an unsent mail item, adds the string as a recipient and lets Outlook resolve it;
		/// the SMTP address is read only when Resolve() returns true, otherwise the result stays
		/// empty.
		/// </summary>
		private static string GetEmailAdressViaRecipientResolution(string addressToResolve)
		{
			string result = string.Empty;
			MailItem mailItem = null;
			Microsoft.Office.Interop.Outlook.Recipients recipients = null;
			Recipient recipient = null;
			try
			{
				mailItem = (MailItem)OutlookActions.NameSpace.Application.CreateItem(OlItemType.olMailItem);
				recipients = mailItem.Recipients;
				recipient = recipients.Add(addressToResolve);
				bool flag = recipient.Resolve();
				if (flag)
				{
					result = RecipientUtils.GetSMTPAddress(recipient);
				}
			}
			catch (Exception exception)
			{
				MelvimexCore.Get<ILogger>().LogException(exception);
			}
			finally
			{
				ReleaserUtils.TryRelease(mailItem);
				ReleaserUtils.TryRelease(recipients);
				ReleaserUtils.TryRelease(recipient);
			}
			return result;
		}

		/// <summary>
		/// Reads a single string property from the entry through its property accessor; a failed
		/// read is logged and gives empty, and a non-string value gives null through the as cast.
		/// </summary>
		private static string GetMailAddress(PropertyAccessor accessor)
		{
			try
			{
				return accessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E") as string;
			}
			catch (Exception exception)
			{
				MelvimexCore.Get<ILogger>().LogException(exception);
			}
			return string.Empty;
		}
	}
}
