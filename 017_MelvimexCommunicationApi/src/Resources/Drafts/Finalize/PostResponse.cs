/*
 * Wraps the reply of the POST call in the Finalize namespace and turns its body into a typed
 * object chosen by status: PostOKContent for 200, PostConflictContent for 409. Other statuses
 * leave Content null.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Drafts.Finalize {
    public class PostResponse : Response {
        ResponseContent _typedContent;
        public override ResponseContent Content {
            get {
                // Parsed content is cached, so the body is read at most once after a successful
                // parse.
                if (_typedContent != null)
                    return _typedContent;
                HttpStatusCode status_code = base.StatusCode;
                switch (status_code)
                {
                    case HttpStatusCode.OK:
                        // Waits synchronously on the async read; JSON errors throw from the
                        // getter.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case HttpStatusCode.Conflict:
                        _typedContent = RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }
        public virtual PostOKContent ContentOK { get { return Content as PostOKContent; } }
        /// <summary>
        /// The as-cast yields null unless the status was 409, so at most one of ContentOK and
        /// ContentConflict is non-null.
        /// </summary>
        public virtual PostConflictContent ContentConflict { get { return Content as PostConflictContent; } }
    }
}
