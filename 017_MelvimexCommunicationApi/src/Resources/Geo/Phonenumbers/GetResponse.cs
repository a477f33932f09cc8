/*
 * Wraps the phone-number GET reply. On first access with status 200, Content blocks while parsing
 * the body into GetOKContent and caches it. Any other status yields null, as does ContentOK, which
 * casts that result.
 */
using System.Threading.Tasks;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers
{
	using System.Net.Http;

	public class GetResponse : Base.Response
	{
		private Base.ResponseContent _typedContent;
		public override Base.ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
					return _typedContent;
				
				switch(StatusCode)
				{
					case HttpStatusCode.OK:
						_typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
				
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
