/*
 * Answers questions about Outlook stores and caches them for the life of the process. Account
 * modes are kept by StoreID and root store IDs by email address. A cached value is returned
 * without asking Outlook again, even if the store's state has changed since. Store and Stores
 * lookups go through the session namespace from OutlookActions.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.OfficePlugin;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.Utils;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	internal static class StoreUtils
	{
		/// <summary>
		/// StoreID to account mode; a value is computed once per store and then reused.
		/// </summary>
		private static readonly Dictionary<string, AccountMode> storeModeDictionary = new Dictionary<string, AccountMode>();

		/// <summary>
		/// Email address to root store ID; an empty value means the lookup already failed and is
		/// not repeated.
		/// </summary>
		private static readonly Dictionary<string, string> _rootStoreIdDictionary = new Dictionary<string, string>();

		/// <summary>
		/// Resolved once when the class is first used; it is used only to hash addresses for
		/// logging.
		/// </summary>
		private static readonly IGeneralUtilsFacade _generalUtilsFacade = MelvimexCore.Get<IGeneralUtilsFacade>();

		/// <summary>
		/// Maps IsCachedExchange true to ExchangeCached and false to ExchangeOnlineMode, then
		/// caches the result under the store's ID.
		/// </summary>
		public static AccountMode GetAccountMode(Store store)
		{
			string sId = store.StoreID;
			if (storeModeDictionary.ContainsKey(sId))
			{
				return storeModeDictionary[sId];
			}
			bool flag = store.IsCachedExchange;
			OlExchangeStoreType exchangeStoreType = store.ExchangeStoreType;
			AccountMode accountMode = ((!flag) ? AccountMode.ExchangeOnlineMode : AccountMode.ExchangeCached);
			storeModeDictionary[sId] = accountMode;
			return accountMode;
		}

		public static Stores GetStores()
		{
			NameSpace nameSpace = null;
			try
			{
				nameSpace = OutlookActions.NameSpace;
				return nameSpace.Stores;
			}
			finally
			{
				ReleaserUtils.TryRelease(nameSpace);
			}
		}

		public static Store GetStore(string rootstoreID)
		{
			NameSpace nameSpace = null;
			try
			{
				nameSpace = OutlookActions.NameSpace;
				return nameSpace.GetStoreFromID(rootstoreID);
			}
			finally
			{
				ReleaserUtils.TryRelease(nameSpace);
			}
		}

		/// <summary>
		/// Returns the StoreID of the root folder found for the address, or empty when there is
		/// none; a null address makes the dictionary lookup throw ArgumentNullException.
		/// </summary>
		public static string GetRootStoreID(string emailAddress)
		{
			string text = null;
			if (_rootStoreIdDictionary.ContainsKey(emailAddress))
			{
				text = _rootStoreIdDictionary[emailAddress];
			}
			if (text == null)
			{
				MAPIFolder mAPIFolder = null;
				try
				{
					mAPIFolder = FolderUtils.FindRootFolderForEmailAddress(emailAddress);
					if (mAPIFolder != null)
					{
						text = mAPIFolder.StoreID;
					}
					else
					{
						text = string.Empty;
						// The log shows a SHA-256 hash of the address rather than the address
						// itself.
						MelvimexCore.Get<ILogger>().LogMessage("Rootstore not found for email '" + _generalUtilsFacade.CalculateSHA256Hash(emailAddress) + "'", ELogLevel.Warning);
					}
				}
				finally
				{
					ReleaserUtils.TryRelease(mAPIFolder);
				}
			}
			// Both found and not-found results are cached, so after one failure, later calls for
			// that address return empty without searching again.
			_rootStoreIdDictionary[emailAddress] = text;
			return text;
		}

		public static bool IsInstantSearchEnabled(Store store)
		{
			return store.IsInstantSearchEnabled;
		}
	}
}
