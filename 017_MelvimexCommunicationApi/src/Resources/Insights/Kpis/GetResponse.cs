/*
 * Wraps the raw HTTP reply of the KPI endpoint and turns its body into GetOKContent on first
 * access, but only for status 200 OK.
 */
namespace Melvimex.Communication.Api.Resources.Insights.Kpis
{
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web;
	using Melvimex.Communication.Api.Resources.Insights.Kpis;


    public class GetResponse : Response
    {
        /// <summary>
        /// Caches the parsed body so the content stream is read once. It stays null for any non-OK
        /// status.
        /// </summary>
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent;

                switch (StatusCode)
                {					case HttpStatusCode.OK:
					{
						// Blocks the caller until ReadAsAsync has read and deserialized the body.
						// Any other status falls through the switch, so Content returns null, and
						// so does ContentOK through its as cast.
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
					}                     
                }

                return _typedContent;
            }
        }
		
		public virtual GetOKContent ContentOK {
            get { return Content as GetOKContent; }
        }
		
    }
}
