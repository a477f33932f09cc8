/*
 * Reply to the discovery/global/account POST; for 200 OK its Content reads the raw body once as
 * PostOKContent and caches it, and ContentOK returns that object typed.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Discovery.Global.Account
{
	public class PostResponse : Response
	{
		private ResponseContent _typedContent;

		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
				{
					return _typedContent;
				}
				switch (this.StatusCode)
				{
					case HttpStatusCode.OK:
						// Blocks until the JSON is read; other statuses leave the cache empty and
						// return null.
						this._typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Discovery.Global.Account.PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
				break;
				}
				return _typedContent;
			}
		}

		/// <summary>
		/// Null when the status was not 200.
		/// </summary>
		public virtual Melvimex.Communication.Api.Resources.Discovery.Global.Account.PostOKContent ContentOK
		{
			get { return Content as Melvimex.Communication.Api.Resources.Discovery.Global.Account.PostOKContent; }
		}
	}
}
