/*
 * ExternalAccountCredentialsResourceType.Get fills this reply with the status, headers and raw
 * body. Content parses the body into GetOKContent only when the status is OK.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.ExternalAccountCredentials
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

			// Any status other than OK skips parsing. Content then stays null, and the `as` cast
			// in ContentOK also yields null.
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
