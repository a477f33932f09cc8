/*
 * Lazily types the reply to the multifactor token POST. Status 200 bodies are parsed once into
 * PostOKContent and cached. Other statuses yield null from both Content and ContentOK, since no
 * body is read for them.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Tools;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token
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
					case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Authentication.Multifactor.Token.PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
				}
				return _typedContent;
			}
		}
		public virtual PostOKContent ContentOK { get { return Content as PostOKContent; } }
	}
}
