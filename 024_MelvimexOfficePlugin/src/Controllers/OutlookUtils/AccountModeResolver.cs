/*
 * Resolves an account mode and keeps the last result in one field, so the folder lookup runs only
 * while that field still holds AccountMode.None.
 */
using System;
using Melvimex.Accounts;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils
{
	[Obsolete("This is a temporary implementation.")]
	internal class AccountModeResolver : IAccountModeResolver
	{
		private AccountMode _lastAccountModeSet;

		public AccountMode Resolve()
		{
			if (_lastAccountModeSet == AccountMode.None)
			{
				// Only resolve once, if no account has been set previously.
				_lastAccountModeSet = FolderUtils.GetAccountModeForCurrentFolder();
			}

			return _lastAccountModeSet;
		}

		public AccountMode Resolve(string emailAddress)
		{
			// This always overwrites the stored mode, so a later parameterless Resolve returns
			// this address's mode and does not look at the current folder.
			return _lastAccountModeSet = OutlookEmailAddressUtils.GetAccountMode(emailAddress);
		}
	}
}
