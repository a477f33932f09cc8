/*
 * Groups the Delegation and Send resources under "delegations/jitp", giving both the ApiClient it
 * was built with; it sends no request of its own.
 */
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Delegations.Jitp
{
	public class JitpResourceType
	{
		private readonly ApiClient proxy;

		public Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation.DelegationResourceType Delegation { get; private set; }

		public Melvimex.Communication.Api.Resources.Delegations.Jitp.Send.SendResourceType Send { get; private set; }

		internal JitpResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Delegation = new Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation.DelegationResourceType(proxy);
			this.Send = new Melvimex.Communication.Api.Resources.Delegations.Jitp.Send.SendResourceType(proxy);
		}

		/// <summary>
		/// Only reports the path; the child methods build their URLs from their own literals, so a
		/// path change must be made in both places.
		/// </summary>
		public string Url
		{
			get { return "delegations/jitp"; }
		}

	}
}
