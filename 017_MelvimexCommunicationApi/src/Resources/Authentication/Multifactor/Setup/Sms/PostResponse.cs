/*
 * Wraps the SMS setup POST reply. For status 200, the first Content read blocks until the body is
 * parsed as PostOKContent and caches it. ContentOK casts that value, giving null for any other
 * status.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms
{
	public class PostResponse : Response
	{
		private ResponseContent _typedContent;
		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null) return _typedContent;
				switch (StatusCode)
				{
					case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Sms.PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
				}
				return _typedContent;
			}
		}
		public virtual PostOKContent ContentOK { get { return Content as PostOKContent; } }
	}
}
