/*
 * Turns the draft metadata reply into typed content on first access of Content and caches it. A
 * 200 status is read as this namespace's PostOKContent, a 409 as its PostConflictContent, and any
 * other status gives null.
 */
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata
{
    public partial class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // After one parse the cached object is returned each time. With no matching case,
                // the cache stays null and Content returns null.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Reads the body synchronously by blocking on ReadAsAsync.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;

                    case System.Net.HttpStatusCode.Conflict:
                        // A 409 body is read as the conflict type and cached the same way.
                        _typedContent = RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null unless the status was 200, because the cast fails for any other cached type.
        /// </summary>
        public virtual PostOKContent ContentOK
        {
            get
            {
                return Content as PostOKContent;
            }
        }

        /// <summary>
        /// Null unless the status was 409, for the same reason.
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
