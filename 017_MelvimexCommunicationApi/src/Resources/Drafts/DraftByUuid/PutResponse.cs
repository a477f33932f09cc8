/*
 * Wraps the PUT reply and parses its body into PutOKContent on the first read of Content when the
 * status is 200.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Drafts.DraftByUuid {
    public class PutResponse : Response {
        ResponseContent _typedContent;
        public override ResponseContent Content {
            get {
                // Cached after a successful parse; other statuses give null and re-run the switch
                // on each read.
                if (_typedContent != null)
                    return _typedContent;
                HttpStatusCode status_code = base.StatusCode;
                switch (status_code)
                {
                    case HttpStatusCode.OK:
                        _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        /// <summary>
        /// Returns null whenever Content is not a PutOKContent, as on a 400 reply.
        /// </summary>
        public virtual PutOKContent ContentOK { get { return Content as PutOKContent; } }
    }
}
