/*
 * Turns the finalisation reply into typed content on first access of Content and caches it. A 200
 * status becomes PostOKContent, a 409 becomes PostConflictContent, and any other status gives
 * null.
 */
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize
{
    public partial class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // Once a body is parsed it is never read again. Statuses with no case leave the
                // cache empty.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                // Example: a 409 reply makes ContentConflict return the parsed body while
                // ContentOK returns null, because both cast the same cached object.
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;

                    case System.Net.HttpStatusCode.Conflict:
                        // The 409 body carries the draft flag and lists from PostConflictContent.
                        _typedContent = RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null unless the status was 200.
        /// </summary>
        public virtual PostOKContent ContentOK
        {
            get
            {
                return Content as PostOKContent;
            }
        }

        /// <summary>
        /// Null unless the status was 409.
        /// </summary>
        public virtual PostConflictContent ContentConflict
        {
            get
            {
                return Content as PostConflictContent;
            }
        }
    }
}
