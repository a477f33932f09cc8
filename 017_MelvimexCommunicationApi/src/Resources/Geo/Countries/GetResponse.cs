/*
 * Wraps the raw reply of the country list GET; on first access Content parses a 200 body into
 * GetOKContent, whose unknown JSON fields land in its additional properties.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Geo.Countries
{
	/// <summary>
	/// The resonse of Get&lt;see cref="CountriesResourceType"/&gt;.
	/// </summary>
	public class GetResponse : Response
	{
		private ResponseContent _typedContent;

		public override ResponseContent Content
		{
			get
			{
				// Once parsed, the cached object is returned.
				if (_typedContent != null)
				{
					return _typedContent;
				}

				switch (StatusCode)
				{
					case HttpStatusCode.OK:
						// Blocks until the body is read and deserialized.
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}



				return _typedContent;
			}
		}

		/// <summary>
		/// Status Code 200, The countries are returned.
		/// </summary>
		public virtual GetOKContent ContentOK
		{
			// The as cast gives null for non-200 replies.
			get { return Content as GetOKContent; }
		}
	}

}
