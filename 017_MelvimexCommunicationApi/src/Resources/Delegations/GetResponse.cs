/*
 * Reply to the delegation-list GET; Content parses the raw body as GetOKContent only for 200 OK
 * and caches it, so the body is read once.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Delegations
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
						// Blocks the calling thread until parsing ends; any other status leaves
						// Content null.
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
