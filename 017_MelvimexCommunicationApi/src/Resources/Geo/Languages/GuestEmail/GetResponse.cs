/*
 * Wraps the raw reply of the guest-email language GET; Content parses a 200 body into GetOKContent
 * with its language items and caches it for later reads.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Geo.Languages.GuestEmail
{
	/// <summary>
	/// The resonse of Get&lt;see cref="GuestEmailResourceType"/&gt;.
	/// </summary>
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

				// Only OK is parsed; other statuses return null.
				switch (StatusCode)
				{
					case HttpStatusCode.OK:
						// Blocking read of the body, run once per response object.
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}



				return _typedContent;
			}
		}

		/// <summary>
		/// Status Code 200, The languages are returned.
		/// </summary>
		public virtual GetOKContent ContentOK
		{
			// Null unless the reply was 200.
			get { return Content as GetOKContent; }
		}
	}

}
