/*
 * Wraps the raw reply to the one-time-password setup GET. The first Content access with status 200
 * deserializes the body synchronously into GetOKContent and keeps it in _typedContent, so later
 * reads reuse it. Other statuses leave it null, and ContentOK then returns null too.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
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
					case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
				}
				return _typedContent;
			}
		}
		public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
	}
}
