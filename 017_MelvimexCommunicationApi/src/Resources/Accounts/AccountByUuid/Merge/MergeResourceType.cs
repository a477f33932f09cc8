/*
 * Groups the account and guest merge endpoints under one node and hands both children the same
 * ApiClient; the class itself sends no requests.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Merge
{
	public class MergeResourceType
	{
		private readonly ApiClient proxy;

		public Account.AccountResourceType Account { get; private set; }

		public Guest.GuestResourceType Guest { get; private set; }

		internal MergeResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			Account = new Account.AccountResourceType(proxy);
			Guest = new Guest.GuestResourceType(proxy);
		}

		public string Url
		{
			get
			{
				// The {account_uuid} placeholder stays unfilled here; each child's Post
				// substitutes it.
				return "accounts/{account_uuid}/merge";
			}
		}

	}
}
