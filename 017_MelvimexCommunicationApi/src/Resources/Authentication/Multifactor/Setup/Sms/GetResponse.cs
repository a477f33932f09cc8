/*
 * Wraps the SMS setup GET reply and parses its body lazily. For status 200, Content blocks on
 * ReadAsAsync into GetOKContent and caches the result. For any other status nothing is read, so
 * Content and ContentOK return null.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class GetResponse : Response
	{
		private ResponseContent _typedContent;
		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null) return _typedContent;
				switch (StatusCode)
				{
					case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
				}
				return _typedContent;
			}
		}
		public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
	}
}
