/*
 * Reads the alias POST reply according to its status: 200 OK becomes PostOKContent, 409 Conflict
 * becomes PostConflictContent, and any other status gives null. The first non-null result is
 * cached, so later reads do not touch RawContent again.
 */
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases
{
    public class PostResponse : global::Melvimex.Communication.Api.Base.Response
    {
        public override global::Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                switch (StatusCode)
                {
                    case global::System.Net.HttpStatusCode.OK: 
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    case global::System.Net.HttpStatusCode.Conflict: 
                        _typedContent = RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null when the cached content is the conflict type or there is none, since the as cast
        /// yields null and does not throw.
        /// </summary>
        public virtual PostOKContent ContentOK
        {
            get
            {
                return Content as PostOKContent;
            }
        }

        /// <summary>
        /// Likewise null for a 200 OK reply; checking StatusCode first tells which accessor to use.
        /// </summary>
        public virtual PostConflictContent ContentConflict
        {
            get
            {
                return Content as PostConflictContent;
            }
        }

        private global::Melvimex.Communication.Api.Base.ResponseContent _typedContent;
    }
}
