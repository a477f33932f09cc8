/*
 * Wraps the reply of reading a special's user information. Content parses the body as this
 * namespace's GetOKContent only for 200 OK, blocking until it is read, and caches it so later
 * reads reuse it. Any other status yields null from both Content and ContentOK.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Specials.SpecialByUuid.UserInformation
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
