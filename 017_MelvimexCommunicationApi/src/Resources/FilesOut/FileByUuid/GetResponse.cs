/*
 * Wraps the GET response for one outgoing file and turns its body into GetOKContent on demand, but
 * only when the status is 200.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid;
using Melvimex.Communication.Api.Base;
using System.Net;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid
{
    public class GetResponse : Response
    {
        private Api.Base.ResponseContent _typedContent;
        public override Api.Base.ResponseContent Content
        {
            
            get
            {
                // Cached after the first successful parse; for any status other than OK the cache
                // stays null, so each access re-checks and returns null.
                if (this._typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        this._typedContent = base.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return this._typedContent;
            }
        }
        public virtual GetOKContent ContentOK
        {
            // Null whenever the status was not 200.
            get { return this.Content as GetOKContent; }
        }
        public GetResponse()
        {
        }
    }
}
