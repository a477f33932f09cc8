/*
 * Turns Outlook address entries into sets of SMTP addresses. GetSmtpAddresses first checks a
 * static cache keyed by entry ID, then calls ResolveSMTPAddresses. That method tries three sources
 * in order and stops at the first that yields an address: the entry's members (distribution
 * lists), a PropertyAccessor lookup, and extraction by entry type. Members are resolved by going
 * back through GetSmtpAddresses for each one, so nested lists recurse. A static set of in-progress
 * IDs stops a list that contains itself from looping. COM objects obtained along the way are
 * released in finally blocks, but entries handed back to the caller are not.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
	internal static class AddressEntryUtils
	{
		/// <summary>
		/// This resolves the service from MelvimexCore on every access rather than holding a
		/// reference.
		/// </summary>
		private static IPropertyAccessorUtils PropertyAccessorUtils => MelvimexCore.Get<IPropertyAccessorUtils>();
		/// <summary>
		/// Maps an entry ID to its resolved addresses; this class only adds or overwrites entries.
		/// A cache hit hands out the same HashSet instance that was stored.
		/// </summary>
		private static readonly Dictionary<string, HashSet<string>> _cachedStmpAddressesByAddressEntryId = new Dictionary<string, HashSet<string>>();
		/// <summary>
		/// IDs of entries whose members are currently being resolved; access is not synchronized.
		/// </summary>
		private static readonly HashSet<string> _resolvingAddressEntryIds = new HashSet<string>();

		/// <summary>
		/// Gets the Outlook AddressEntry object for the supplied email address
		/// </summary>
		public static AddressEntry GetAddressEntry(string exchangeAddress)
		{
			// These are declared outside the try so the finally block can release whichever of
			// them was assigned.
			NameSpace nameSpace = null;
			Recipient recipient = null;
			try
			{
				nameSpace = OutlookActions.NameSpace;
				if (nameSpace != null)
				{
					try
					{
						// CreateRecipient only builds a recipient; Resolve checks it against the
						// address books, and if it fails the method returns null.
						recipient = nameSpace.CreateRecipient(exchangeAddress);

						if (recipient != null && recipient.Resolve())
						{
							// The returned AddressEntry is not released here, so the caller owns
							// it; the namespace and recipient are released in finally.
							return recipient.AddressEntry;
						}
						return null;
					}
					catch (System.Exception ex)
					{
						// After the exception is logged, control falls through to the final return
						// null.
						MelvimexCore.Get<ILogger>().LogException(ex);
					}
				}
			}
			finally
			{
				ReleaserUtils.TryRelease(nameSpace);
				ReleaserUtils.TryRelease(recipient);
			}
			return null;
		}

		public static HashSet<string> GetSmtpAddresses(AddressEntry entry)
		{
			if (entry == null)
			{
				// A null entry gives null, while the other failure paths give an empty set;
				// GetSMTPAddress checks for this null.
				MelvimexCore.Get<ILogger>().LogMessage("GetSmtpAddresses: entry is null, returning null", ELogLevel.Info);
				return null;
			}

			// Cache hit: always return.
			HashSet<string> cached;
			// An entry with a blank ID never reaches the cache, so it is recomputed on every call.
			if (!string.IsNullOrWhiteSpace(entry.ID) && _cachedStmpAddressesByAddressEntryId.TryGetValue(entry.ID, out cached))
			{
				return cached;
			}

			// Compute.
			HashSet<string> result = ResolveSMTPAddresses(entry);

			// Cache only meaningful (non-empty) results to allow retries.
			if (!string.IsNullOrWhiteSpace(entry.ID) && result.Count > 0)
			{
				_cachedStmpAddressesByAddressEntryId[entry.ID] = result;
			}

			return result;
		}

		/// <summary>
		/// This function returns the proper set of sender's email addresses.
		/// </summary>
		/// <param name="entry"> from getAddressEntry </param>
		/// <returns>An enumeration of email addresses</returns>
		public static HashSet<string> ResolveSMTPAddresses(AddressEntry entry)
		{
			AddressEntries members = null;
			PropertyAccessor propertyAccessorEntry;
			// Marking the ID as in progress stops cycles. For example, if list A contains list B
			// and B contains A, resolving A reaches B and then A again; at that point Add returns
			// false and the inner call contributes an empty set.
			string entryId = entry.ID;
			bool isTracked = !string.IsNullOrWhiteSpace(entryId);
			if (isTracked && !_resolvingAddressEntryIds.Add(entryId))
			{
				// This entry is already being resolved further up; its members are collected there.
				return new HashSet<string>();
			}
			try
			{
				// For entries that are not lists, Members may be null. The member overload then
				// returns an empty set and the next strategy is tried.
				members = entry.Members;
				// Members are resolved through GetSmtpAddresses, which can recurse into nested
				// lists; entries already being resolved are skipped.
				HashSet<string> addresses = GetSmtpAddresses(members);
				// An empty result is not returned, so a list whose members yield nothing falls
				// through to the PropertyAccessor and type-based steps.
				if (addresses.Count > 0)
				{
					return addresses;
				}
			}
			catch (System.Exception ex)
			{
				MelvimexCore.Get<ILogger>().LogException(ex);
			}
			finally
			{
				ReleaserUtils.TryRelease(members);
				// Removing the ID in finally frees it even after an exception, so a later call can
				// resolve the entry again.
				if (isTracked)
				{
					_resolvingAddressEntryIds.Remove(entryId);
				}
			}
			MelvimexCore.Get<ILogger>().LogMessage($"Trying to find email address for '{entry.Name}' of type '{entry.AddressEntryUserType}'", ELogLevel.Info);

			propertyAccessorEntry=null;
			try
			{
				propertyAccessorEntry = entry.PropertyAccessor;
				// The PropertyAccessor result is accepted only if it passes IsValidEmailAddress,
				// and it is returned as a one-element set.
				string emailAddress = PropertyAccessorUtils.GetEmailAddress(propertyAccessorEntry);

				if (GeneralUtils.IsValidEmailAddress(emailAddress))
				{
					return new HashSet<string> { emailAddress };
				}

				MelvimexCore.Get<ILogger>().LogMessage($"GetSmtpAddresses: fallback found no valid address for '{entry.Name}' of type '{entry.AddressEntryUserType}'", ELogLevel.Info);
			}
			catch (System.Exception e)
			{
				// The wrapping exception adds the entry name to the log, and the method then goes
				// on to the type-based step.
				MelvimexCore.Get<ILogger>().LogException(new System.Exception($"PropertyAccessor access failed for '{entry.Name}'", e));
			}
			finally
			{
				ReleaserUtils.TryRelease(propertyAccessorEntry);
			}

			MelvimexCore.Get<ILogger>().LogMessage($"GetSmtpAddresses: trying to extract address by entry type for '{entry.Name}' of type '{entry.AddressEntryUserType}'", ELogLevel.Info);
			return GetSMTPAddressesByEntryType(entry);
		}

		private static HashSet<string> GetSMTPAddressesByEntryType(AddressEntry entry)
		{
			// Exchange user, remote-user and agent entries go through GetExchangeUser. SMTP and
			// contact entries use entry.Address directly. Any other type yields an empty set.
			switch (entry.AddressEntryUserType)
			{
				case OlAddressEntryUserType.olExchangeUserAddressEntry:
				case OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
				case OlAddressEntryUserType.olExchangeAgentAddressEntry:
					return ExtractSmtpAddressesFromExchangeUser(entry);
				case OlAddressEntryUserType.olSmtpAddressEntry:
				case OlAddressEntryUserType.olOutlookContactAddressEntry:
					var addresses = new HashSet<string>();

					// A blank address and an invalid address are logged separately, but both leave
					// the returned set empty.
					if (string.IsNullOrWhiteSpace(entry.Address))
					{
						MelvimexCore.Get<ILogger>().LogMessage($"ExtractSMTPAddressesByEntryType: entry.Address is empty for '{entry.Name}' of type '{entry.AddressEntryUserType}'", ELogLevel.Info);
					}
					else if (GeneralUtils.IsValidEmailAddress(entry.Address))
					{
						addresses.Add(entry.Address);
					}
					else
					{
						MelvimexCore.Get<ILogger>().LogMessage($"ExtractSMTPAddressesByEntryType: invalid Contact address '{entry.Address}' for '{entry.Name}' of type '{entry.AddressEntryUserType}'", ELogLevel.Info);
					}

					return addresses;
				default:
					MelvimexCore.Get<ILogger>().LogMessage($"ExtractSMTPAddressesByEntryType: don't know how to extract addresses of type '{entry.AddressEntryUserType} '{entry.Address}' for '{entry.Name}'", ELogLevel.Info);
					return new HashSet<string>();
			}
		}

		private static HashSet<string> ExtractSmtpAddressesFromExchangeUser(AddressEntry entry)
		{
			var addresses = new HashSet<string>();
			ExchangeUser exUser = null;
			// The timing covers only GetExchangeUser, which the comment below marks as the costly
			// call.
			Stopwatch sw = Stopwatch.StartNew();

			try
			{
				// *** EXPENSIVE ***
				exUser = entry.GetExchangeUser();
				sw.Stop();
				MelvimexCore.Get<ILogger>().LogMessage($"GetSmtpAddresses: GetExchangeUser() for '{entry.Name}' of type '{entry.AddressEntryUserType}' took {sw.ElapsedMilliseconds} ms.", ELogLevel.Info);

				if (exUser is null)
				{
					MelvimexCore.Get<ILogger>().LogMessage($"GetSmtpAddresses: ExchangeUser == null for '{entry.Name}' of type '{entry.AddressEntryUserType}'", ELogLevel.Info);

					return addresses;
				}

				Stopwatch stm = Stopwatch.StartNew();
				string stmpAddress = GetStmpAddress(exUser);
				stm.Stop();
				MelvimexCore.Get<ILogger>().LogMessage($"GetSmtpAddresses: GetStmpAddress(exUser) for '{entry.Name}' took {stm.ElapsedMilliseconds} ms.", ELogLevel.Info);

				if (GeneralUtils.IsValidEmailAddress(stmpAddress))
				{
					addresses.Add(stmpAddress);

					return addresses;
				}
				else
				{
					MelvimexCore.Get<ILogger>().LogMessage($"GetSmtpAddresses: no valid Exchange address for '{entry.Name}' of type '{entry.AddressEntryUserType}'", ELogLevel.Info);
				}
			}
			finally
			{
				ReleaserUtils.TryRelease(exUser);
			}

			return addresses;
		}

		/// <summary>
		/// With several addresses, HashSet enumeration order decides which is returned, so the
		/// choice is not defined; null is passed on only for a null entry.
		/// </summary>
		public static string GetSMTPAddress(AddressEntry entry)
		{
			HashSet<string> smtpAddresses = GetSmtpAddresses(entry);
			if (smtpAddresses is null)
			{
				return null;
			}
			return smtpAddresses.FirstOrDefault();
		}

		/// <summary>
		/// Returns the first of PrimarySmtpAddress, Address and Name that passes
		/// IsValidEmailAddress, or null. For example, if PrimarySmtpAddress is invalid but Address
		/// is valid, Address is returned and Name is never checked.
		/// </summary>
		private static string GetStmpAddress(ExchangeUser exUser)
		{
			if (GeneralUtils.IsValidEmailAddress(exUser.PrimarySmtpAddress))
			{
				return exUser.PrimarySmtpAddress;
			}

			if (GeneralUtils.IsValidEmailAddress(exUser.Address))
			{
				return exUser.Address;
			}

			if (GeneralUtils.IsValidEmailAddress(exUser.Name))
			{
				return exUser.Name;
			}

			return null;
		}

		/// <summary>
		/// Loops over the 1-based COM collection and sends each member through the public
		/// GetSmtpAddresses, so each member uses the cache and the cycle guard. Results are
		/// unioned, so an address shared by several members appears once, and a member that throws
		/// is logged and skipped.
		/// </summary>
		private static HashSet<string> GetSmtpAddresses(AddressEntries members)
		{
			HashSet<string> emailAddresses = new HashSet<string>();
			if (members is object)
			{
				Stopwatch stopWatch = Stopwatch.StartNew();
				for (int i = 1; i <= members.Count; i++)
				{
					AddressEntry member = null;
					Stopwatch membersStopWatch = Stopwatch.StartNew();
					try
					{
						member = members[i];
						if (member is object)
						{
							HashSet<string> address = GetSmtpAddresses(member);
							if (address is object)
							{
								emailAddresses.UnionWith(address);
							}
						}
					}
					catch (System.Exception e)
					{
						MelvimexCore.Get<ILogger>().LogException(e);
					}
					finally
					{
						// Logging in finally records the time even when the indexer threw; member
						// may still be null then, hence the null-conditional.
						MelvimexCore.Get<ILogger>().LogMessage($"Getting SMTP for {member?.Name} took {membersStopWatch.ElapsedMilliseconds} ms.", ELogLevel.Info);
						ReleaserUtils.TryRelease(member);
						membersStopWatch.Stop();
					}
				}

				stopWatch.Stop();
				MelvimexCore.Get<ILogger>().LogMessage($"Getting SMTP for all members took {stopWatch.ElapsedMilliseconds} ms.", ELogLevel.Info);
			}
			return emailAddresses;
		}
	}
}
