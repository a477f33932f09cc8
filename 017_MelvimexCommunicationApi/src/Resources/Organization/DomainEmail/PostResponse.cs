using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

using Melvimex.Communication.Api.Base;


namespace Melvimex.Communication.Api.Resources.Organization.DomainEmail
{
	public class PostResponse : Response
	{
		private ResponseContent _typedContent;

		/// <summary>
		/// Returns an object depending on http status code. 
		/// 200 -&gt; OK (PostOKContent)
		/// </summary>
		public override ResponseContent Content
		{
			get
			{
				// The cached result means the body is deserialized at most once per response
				// object.
				if(_typedContent != null)
				{
					return _typedContent;
				}
				// Only 200 maps to PostOKContent. For any other status, Content and ContentOK stay
				// null.
				switch((int)StatusCode)
				{
					case 200:
						_typedContent = _typedContent ?? RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
				return _typedContent;
			}
		}
		
		/// <summary>
		/// Returns content for http status code 200. Returns null in case the expected response does not correspond to the current http status code.
		/// </summary>
		public virtual PostOKContent ContentOK => Content as PostOKContent;
	}
}
