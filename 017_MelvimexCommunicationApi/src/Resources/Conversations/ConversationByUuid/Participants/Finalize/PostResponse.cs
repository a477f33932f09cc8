/*
 * Wraps the reply of the participants finalize POST and parses its body only when the status is
 * 409 Conflict.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Finalize
{
    #region Imports

    using System.Net;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;

    #endregion Imports

    /// <summary>
    /// Response wrapper for response from resource PostRequest
    /// </summary>
    public class PostResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // Cached after the first non-null parse. A null result is not cached, so for other
                // status codes the switch runs again on each access.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (this.StatusCode)
                {
                    // Reads and deserializes the body synchronously, blocking the calling thread
                    // until it completes.
                    case HttpStatusCode.Conflict: _typedContent = this.RawContent.ReadAsAsync<PostConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();break;
                }

                // Null for every status other than Conflict, so ContentConflict is null as well.
                return _typedContent;
            }
        }

        /// <summary>
        /// Gets content if this response is Conflict
        /// </summary>
        public virtual PostConflictContent ContentConflict => this.Content as PostConflictContent;
    }
}
