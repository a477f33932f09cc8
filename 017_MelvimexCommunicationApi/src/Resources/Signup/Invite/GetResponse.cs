/*
 * Wraps the HTTP result of the invite GET and turns RawContent into a typed body the first time
 * Content is read: GetOKContent for 200, GetConflictContent for 409.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Signup.Invite
{
    public partial class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // The parsed body is cached, so RawContent is deserialized once after a match. For
                // any other status the cache stays null and Content returns null on every access.
                if (_typedContent != null) { return _typedContent; }
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case HttpStatusCode.Conflict:
                        _typedContent = RawContent.ReadAsAsync<GetConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// This is null unless StatusCode was OK, because the as cast yields null for a conflict
        /// body or a null Content.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

        public virtual GetConflictContent ContentConflict { get { return Content as GetConflictContent; } }
    }
}
