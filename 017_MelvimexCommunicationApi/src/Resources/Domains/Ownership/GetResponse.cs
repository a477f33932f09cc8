/*
 * Reply to the "domains/ownership" GET; Content turns a 200 OK body into this namespace's
 * GetOKContent once and then returns the cached object.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Domains.Ownership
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
				// Only 200 is parsed; every other status yields null from both Content and
				// ContentOK.
				switch (this.StatusCode)
				{
					case HttpStatusCode.OK:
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
