using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid
{
    /// <summary>
    /// Typed response for the session details call; the body is parsed lazily on first access to
    /// Content.
    /// </summary>
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // Caches the parsed body; for a non-200 status the cache stays null, so every
                // access re-runs the switch.
                if (_typedContent != null)
                    return _typedContent;

                switch (this.StatusCode)
                {
                    // Only status 200 is parsed; any other status yields null content and the raw
                    // body stays in RawContent.
                    case HttpStatusCode.OK:
                        // Blocks on the async read; ConfigureAwait(false) keeps the continuation
                        // off the caller's synchronization context, avoiding a deadlock on a UI
                        // thread.
                        _typedContent = this.RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Returns the content of the response, or null if; 1) the response code is not OK (200), 2) Content conversion did not take place yet OR 3) Content conversion was not possible.
        /// </summary>
        public virtual Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.GetOKContent ContentOK
        {
            // The as-cast returns null instead of throwing when Content is null.
            get { return this.Content as Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.GetOKContent; }
        }

    }
}
