/*
 * ExemptedDomainsResourceType.Get fills this reply with the status, headers and raw body. Content
 * turns the body into GetOKContent only for a 200 status.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExemptedDomains
{
	public class GetResponse: Response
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

			// Only OK is parsed. Any other status leaves the cache null, so Content and ContentOK
			// both return null.
			switch (StatusCode)
			{
				case HttpStatusCode.OK:
					return _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();

			}

			return _typedContent;
		}
	}


		public virtual GetOKContent ContentOK
		{
			get
			{
				return Content as GetOKContent;
			}
		}
	}
}
