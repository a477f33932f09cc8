/*
 * ExternalAccountCredentialsResourceType.Patch fills this reply with the status, headers and raw
 * body. Content parses the body into PatchOKContent only for an OK status.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.ExternalAccountCredentials
{
	public class PatchResponse: Response
	{
	private ResponseContent _typedContent;
	public override ResponseContent Content
	{
		get
		{
			// The cache returns the parsed body on later reads, so the HttpContent stream is read
			// at most once after a successful parse.
			if (_typedContent != null)
			{
				return _typedContent;
			}

			switch (StatusCode)
			{
				case HttpStatusCode.OK:
					return _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();

			}

			return _typedContent;
		}
	}


		public virtual PatchOKContent ContentOK
		{
			get
			{
				return Content as PatchOKContent;
			}
		}
	}
}
