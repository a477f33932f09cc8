/*
 * Wraps the raw reply of the current-country-by-IP GET and, for status 200 only, parses the body
 * into a GetOKContent carrying the region, caching the result.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Geo.Countries.CurrentByIp
{
	/// <summary>
	/// The resonse of Get&lt;see cref="CurrentByIpResourceType"/&gt;.
	/// </summary>
	public class GetResponse : Response
	{
		private ResponseContent _typedContent;

		public override ResponseContent Content
		{
			get
			{
				// Reuse the parsed object on later reads.
				if (_typedContent != null)
				{
					return _typedContent;
				}

				// Status codes other than OK fall through and leave the content null.
				switch (StatusCode)
				{
					case HttpStatusCode.OK:
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}



				return _typedContent;
			}
		}

		/// <summary>
		/// Status Code 200, The country is returned.
		/// </summary>
		public virtual GetOKContent ContentOK
		{
			// Returns null unless the reply was 200.
			get { return Content as GetOKContent; }
		}
	}

}
