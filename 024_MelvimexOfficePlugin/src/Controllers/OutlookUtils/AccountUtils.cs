using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Office.Interop.Redemption;
using Microsoft.Office.Interop.Outlook;
using Melvimex.OfficePlugin.Utils;
using ProfMan;
using Melvimex.Internal.Utils;
using Melvimex.Mail;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	/// <summary>
	/// Provides methods for interacting with Outlook accounts, such as retrieving account information and email addresses.
	/// </summary>
	/// <remarks>This class is designed to work with Microsoft Outlook's COM objects and requires proper
	/// handling of unmanaged resources. Callers should ensure that any <c>Account</c> objects returned are released when
	/// no longer needed to avoid resource leaks.</remarks>
	internal static class AccountUtils
	{
		/// <summary>
		/// Retrieves the Outlook account associated with the specified SMTP email address and checks if it matches with the specified email address.
		/// </summary>
		/// <param name="emailItem">The SMTP email address of the account to retrieve. This parameter cannot be null or empty.</param>
		/// <returns>An <see cref="Account"/> object representing the user's Outlook account if found; otherwise, null.</returns>
		public static Account GetAccount(string emailItem)
		{
			NameSpace nameSpace = null;
			Microsoft.Office.Interop.Outlook.Accounts accounts = null;
			try
			{
				// The namespace reference is released in the finally block below, so each call
				// works on its own reference.
				nameSpace = OutlookActions.NameSpace;

				if (nameSpace != null)
				{
					accounts = nameSpace.Accounts;

					// Outlook collections are 1-based, so the index runs from 1 to Count
					// inclusive.
					for (int i = 1; i <= accounts.Count; i++)
					{
						Account currentAccount = null;
						bool returned = false;

						try
						{
							currentAccount = accounts[i];

							// The first account whose SMTP address matches wins; later accounts
							// with the same address are never looked at.
							if (currentAccount.SmtpAddress.CanonicalEmailEqual(emailItem))
							{
								// The flag keeps the finally block from releasing the account
								// being returned, so the caller must release it.
								returned = true; // prevent release; caller owns it
								return currentAccount;
							}
						}
						finally
						{
							if (!returned)
							{
								ReleaserUtils.TryRelease(currentAccount);
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any COM failure is logged and the method falls through to return null, the same
				// result as no match.
				Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex);
			}
			finally
			{
				ReleaserUtils.TryRelease(nameSpace);
				ReleaserUtils.TryRelease(accounts);
			}

			return null;
		}

		/// <summary>
		/// GetMailAddress returns a mail address based on an account object.
		/// </summary>
		public static string GetMailAddress(Account account)
		{
			return EmailAddressUtils.GetMailAddress(account, true);
		}

		/// <summary>
		/// Returns a list with all available Outlook mailbox addresses including alias accounts.
		/// </summary>
		public static List<string> GetMailboxAddresses()
		{
			List<string> mailboxAddresses = new List<string>();
			NameSpace nameSpace = null;
			Microsoft.Office.Interop.Outlook.Accounts accounts = null;
			try
			{
				nameSpace = OutlookActions.NameSpace;

				if (nameSpace != null)
				{
					accounts = nameSpace.Accounts;

					for (int i = 1; i <= accounts.Count; i++)
					{
						Account account = null;
						try
						{
							account = accounts[i];
							// Accounts without an SMTP address fall back to the address derived
							// from the account object, so each account adds one entry.
							if (account.SmtpAddress != null)
							{
								mailboxAddresses.Add(account.SmtpAddress);
							}
							else
							{
								mailboxAddresses.Add(AccountUtils.GetMailAddress(account));
							}
						}
						finally
						{
							ReleaserUtils.TryRelease(account);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex);
			}
			finally
			{
				ReleaserUtils.TryRelease(nameSpace);
				ReleaserUtils.TryRelease(accounts);
			}

			// Profile addresses are read even when the Outlook namespace is unavailable, so this
			// list can be non-empty without any loaded account.
			IEnumerable<string> accountsFromProfiles = FindAccountsFromProfiles();
			mailboxAddresses.AddRange(accountsFromProfiles);

			return mailboxAddresses.Select(e => e.ToLower()).Distinct().ToList();
		}

		/// <summary>
		/// Given an outlook setup using MAPI, get the loaded profiles via the Redemption SessionClass.
		/// This class can give insights in which accounts are active in case `LoadMapi` or `CreateMapi` are used to initialise the MAPI session.
		/// This class will also report any valid exchange or smtp profiles that might actually not be loaded, but are configured.
		/// </summary>
		/// <returns>Set of unique email addresses found in Outlook MAPI profiles (if any).</returns>
		private static IEnumerable<string> FindAccountsFromProfiles()
		{
			HashSet<string> mailboxAddresses = new HashSet<string>();
			// MAPI property tags for the Unicode string form of each property, read from each
			// profile section below.
			const int PR_DISPLAY_NAME_W = 0x3001001F; // display name
			const int PR_PROFILE_USER_SMTP_EMAIL_ADDRESS_W = 0x6641001F; // profile user smtp email address

			try
			{
				Profiles loadedProfiles = LegacyRedemptionStore.CreateProfiles();

				// Get loaded profiles in Outlook
				for (int profileIndex = 1; profileIndex <= loadedProfiles.Count; profileIndex++)
				{
					Profile profile = loadedProfiles[profileIndex];
					Services services = profile.Services;

					for (int i = 1; i <= services.Count; i++)
					{
						Service service = services[i];

						// Get providers of service
						for (int j = 1; j <= service.Providers.Count; j++)
						{
							Provider provider = service.Providers[j];
							ProfSect profSect = provider.ProfSect;

							string displayName = profSect[PR_DISPLAY_NAME_W] as string;
							string smtpAddress = profSect[PR_PROFILE_USER_SMTP_EMAIL_ADDRESS_W] as string;

							// A display name is kept only when it is itself a valid email address.
							if (!string.IsNullOrWhiteSpace(displayName) && GeneralUtils.IsValidEmailAddress(displayName))
							{
								mailboxAddresses.Add(displayName);
							}

							if (!string.IsNullOrWhiteSpace(smtpAddress) && GeneralUtils.IsValidEmailAddress(smtpAddress))
							{
								mailboxAddresses.Add(smtpAddress);
							}
						}

						// Get also the ProfSect of service
						string displayName2 = service.ProfSect[PR_DISPLAY_NAME_W] as string;
						string smtpAddress2 = service.ProfSect[PR_PROFILE_USER_SMTP_EMAIL_ADDRESS_W] as string;

						if (!string.IsNullOrWhiteSpace(displayName2) && GeneralUtils.IsValidEmailAddress(displayName2))
						{
							mailboxAddresses.Add(displayName2);
						}

						if (!string.IsNullOrWhiteSpace(smtpAddress2) && GeneralUtils.IsValidEmailAddress(smtpAddress2))
						{
							mailboxAddresses.Add(smtpAddress2);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// An exception stops the walk, but addresses found before it are still returned.
				Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>().LogException(ex);
			}

			// Entries starting with "Exchange" are dropped; the comparison is case-sensitive and
			// culture-sensitive.
			return mailboxAddresses.Where(s => !s.StartsWith("Exchange"));
		}
	}
}
