/*
 * Wraps the GET reply and parses its body lazily into GetOKContent when the status is 200.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Drafts.DraftByUuid {
    public class GetResponse : Response {
        ResponseContent _typedContent;
        public override ResponseContent Content {
            get {
                // A parsed body is cached, so the content is read once; for non-200 statuses
                // nothing is cached and null is returned on each read.
                if (_typedContent != null)
                    return _typedContent;
                HttpStatusCode status_code = base.StatusCode;
                switch (status_code)
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and parsed; parse
                        // errors throw from this getter.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
    }
}
