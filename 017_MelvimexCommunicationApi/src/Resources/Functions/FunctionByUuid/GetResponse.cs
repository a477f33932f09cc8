/*
 * Wraps the raw reply of the single-function GET and, on the first read of Content, parses a 200
 * body into GetOKContent and caches it; any other status yields null.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid
{
	/// <summary>
	/// The resonse of Get&lt;see cref="FunctionByUuidResourceType"/&gt;.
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

				switch (StatusCode)
				{
					case HttpStatusCode.OK:
						// Blocks the calling thread until the body is read and parsed.
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}



				return _typedContent;
			}
		}

		/// <summary>
		/// Status Code 200, The Function data is returned.
		/// </summary>
		public virtual GetOKContent ContentOK
		{
			// Null whenever the status was not 200.
			get { return Content as GetOKContent; }
		}
	}

}
