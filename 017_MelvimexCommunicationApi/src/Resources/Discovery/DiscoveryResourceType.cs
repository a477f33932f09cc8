/*
 * Root of the discovery branch: builds the Global and Account resources on the same ApiClient so
 * both share its token and settings, and sends nothing itself. Its Url only reports the
 * "discovery" path; the children keep their own path literals.
 */
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Discovery
{
	public class DiscoveryResourceType
	{
		private readonly ApiClient proxy;

		public Melvimex.Communication.Api.Resources.Discovery.Global.GlobalResourceType Global { get; private set; }

		public Melvimex.Communication.Api.Resources.Discovery.Account.AccountResourceType Account { get; private set; }

		internal DiscoveryResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Global = new Melvimex.Communication.Api.Resources.Discovery.Global.GlobalResourceType(proxy);
			this.Account = new Melvimex.Communication.Api.Resources.Discovery.Account.AccountResourceType(proxy);
		}

		public string Url
		{
			get { return "discovery"; }
		}

	}
}
