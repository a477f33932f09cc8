/*
 * Holds the "discovery/global" level of the resource tree: it creates the Account resource on the
 * ApiClient it is given and sends no request itself.
 */
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Discovery.Global
{
	public class GlobalResourceType
	{
		private readonly ApiClient proxy;

		public Melvimex.Communication.Api.Resources.Discovery.Global.Account.AccountResourceType Account { get; private set; }

		internal GlobalResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Account = new Melvimex.Communication.Api.Resources.Discovery.Global.Account.AccountResourceType(proxy);
		}

		public string Url
		{
			get { return "discovery/global"; }
		}

	}
}
