/*
 * Resolves Outlook recipients to SMTP address sets and adds or counts recipients on mail items.
 * Lookups try the cache, then AddressEntryUtils, then recipient.Address, then the recipient's
 * PropertyAccessor. Results go into one static dictionary keyed by recipient EntryID, or by
 * AddressEntry ID when the recipient has no EntryID.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Utils;
using Melvimex.Office.Interop.Mail;
using Melvimex.OfficePlugin.Utils;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	internal static class RecipientUtils
	{
		/// <summary>
		/// Uses a cache (dictionary) to store the SMTPAddresses for Recipients with a known EntryID.
		/// Because of performance reasons, we only use this cache for Recipients with a known EntryID.
		/// </summary>
		private static readonly Dictionary<string, HashSet<string>> _recipientAddressDictionary = new Dictionary<string, HashSet<string>>();
		/// <summary>
		/// Both properties resolve their service again on each access.
		/// </summary>
		private static IPropertyAccessorUtils PropertyAccessorUtils => MelvimexCore.Get<IPropertyAccessorUtils>();
		private static ILogger Logger => MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>();

		public static string GetSMTPAddress(Recipient recipient)
		{
			var addresses = GetSMTPAddresses(recipient);
			// Zero or several addresses are only logged; the first address, or null, is still
			// returned.
			if (addresses is null || (addresses.Count != 1))
			{
				Logger.LogMessage("Recipient does not have a valid SMTP address or has multiple addresses", ELogLevel.Info);
			}

			return addresses?.FirstOrDefault();
		}

		public static HashSet<string> GetSMTPAddresses(Recipient recipient)
		{
			// If the recipient is not resolved, we should not be checking for the SMTP address.
			if (!recipient.Resolved)
			{
				Logger.LogMessage("Recipient is not resolved; returning null", ELogLevel.Info);
				return null;
			}

			// Cache-check
			if ((recipient.EntryID != null) && _recipientAddressDictionary.ContainsKey(recipient.EntryID))
			{
				return _recipientAddressDictionary[recipient.EntryID];
			}

			Logger.LogMessage("Recipient is not yet cached; finding out email address", ELogLevel.Info);
			HashSet<string> address = new HashSet<string>();
			AddressEntry entry = null;
			try
			{
				entry = recipient.AddressEntry;
				if (entry is object)
				{
					// A recipient without an EntryID can still hit the cache through its
					// AddressEntry ID; the finally block releases the entry on this early return
					// too.
					if (string.IsNullOrWhiteSpace(recipient.EntryID) && !string.IsNullOrWhiteSpace(entry.ID) && _recipientAddressDictionary.ContainsKey(entry.ID))
					{
						return _recipientAddressDictionary[entry.ID];
					}

					// The entry is non-null here, so AddressEntryUtils returns a set, possibly
					// empty, and not null.
					address = AddressEntryUtils.GetSmtpAddresses(entry);
					if ((address is object) && address.Any() && string.IsNullOrWhiteSpace(recipient.EntryID) && !string.IsNullOrWhiteSpace(entry.ID))
					{
						Logger.LogMessage("Recipient EntryID is null, but set result to cache via addressEntry.ID", ELogLevel.Info);
						_recipientAddressDictionary[entry.ID] = address;
					}
				}
			}
			finally
			{
				ReleaserUtils.TryRelease(entry);
			}

			if (address is null || !address.Any())
			{
				Logger.LogMessage($"Could not get email address from addressEntry. Trying direct recipient address", ELogLevel.Info);
				// The direct address must pass IsValidEmailAddress, but the PropertyAccessor value
				// below only needs to be non-blank.
				if (GeneralUtils.IsValidEmailAddress(recipient.Address))
				{
					address = new HashSet<string> { recipient.Address };
				}
				else
				{
					PropertyAccessor propertyAccessorRecipient = null;
					try
					{
						propertyAccessorRecipient = recipient.PropertyAccessor;
						string emailAddress = PropertyAccessorUtils.GetEmailAddress(propertyAccessorRecipient);
						if (!string.IsNullOrWhiteSpace(emailAddress))
						{
							address = address ?? new HashSet<string>();
							address.Add(emailAddress);
						}
					}
					catch (System.Exception e)
					{
						Logger.LogException(e);
					}
					finally
					{
						ReleaserUtils.TryRelease(propertyAccessorRecipient);
					}
				}
			}

			// Any non-null result, including an empty set, is stored under a non-null EntryID, so
			// later calls for that recipient return the stored set without looking it up again.
			if ((address != null) && (recipient.EntryID != null))
			{
				_recipientAddressDictionary[recipient.EntryID] = address;
			}

			return address;
		}

		public static int GetRecipientCount(MailItem mailItem)
		{
			Microsoft.Office.Interop.Outlook.Recipients recipients = null;
			try
			{
				recipients = mailItem.Recipients;
				// The count is read before the finally block releases the collection; exceptions
				// are not caught and reach the caller.
				return recipients.Count;
			}
			finally
			{
				ReleaserUtils.TryRelease(recipients);
			}
		}

		/// <summary>
		/// Each Recipient is released right after it is added, and ResolveAll runs once after all
		/// are added. If an exception occurs it is logged and swallowed, and recipients added
		/// before it stay on the item.
		/// </summary>
		public static void SetRecipients(MailItem mailItem, List<string> recipients)
		{
			Microsoft.Office.Interop.Outlook.Recipients recipientsCollection = null;
			try
			{
				recipientsCollection = mailItem.Recipients;
				for (var i = 0; i < recipients.Count; i++)
				{
					Recipient recipient = null;
					try
					{
						recipient = recipientsCollection.Add(recipients[i]);
					}
					finally
					{
						ReleaserUtils.TryRelease(recipient);
					}
				}

				recipientsCollection.ResolveAll();
			}
			catch (System.Exception e)
			{
				Logger.LogException(e);
			}
			finally
			{
				ReleaserUtils.TryRelease(recipientsCollection);
			}
		}
	}
}
