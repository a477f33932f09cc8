/*
 * Reply to the "domains" GET; Content parses the raw body as GetOKContent only for 200 OK, caching
 * it so later reads skip the body, and ContentOK returns it typed.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Domains
{
	public class GetResponse : Response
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
						// Synchronous wait on the read; other statuses return null.
						this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
				break;
				}
				return _typedContent;
			}
		}

		public virtual GetOKContent ContentOK
		{
			get { return Content as GetOKContent; }
		}
	}
}
