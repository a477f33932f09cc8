/*
 * Wraps the SAML metadata reply. Content parses a 200 OK body as the empty GetOKContent, blocking
 * until it is read, and caches it. Any other status leaves Content and ContentOK null.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sso.Saml.Meta
{
	public class GetResponse : Response
	{
		private ResponseContent _typedContent = null;
		
		public override ResponseContent Content
		{
			get
			{
				if(_typedContent != null)
				{
					return _typedContent;
				}
				
				switch(this.StatusCode)
				{
					case HttpStatusCode.OK:
						_typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					default: break;
				};
				return _typedContent;
			}
		}
		
		
		public virtual GetOKContent ContentOK
		{
			get
			{
				return this.Content as GetOKContent;
			}
		}
		
		
	}
}
