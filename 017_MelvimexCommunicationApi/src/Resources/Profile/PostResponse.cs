/*
 * Result of the profile update Post, whose Content property lazily turns an OK body into
 * PostOKContent and caches it.
 */
using Melvimex.Communication.Api.Base;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

using Melvimex.Communication.Api.Resources.Profile;

namespace Melvimex.Communication.Api.Resources.Profile
{
    public class PostResponse : Response
    {
        private ResponseContent _typedContent;
        /// <summary>
        /// The first read for status OK blocks until the body is read and parsed, then caches the
        /// result; any other status yields null each time.
        /// </summary>
        public override ResponseContent Content { get {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return _typedContent;
            } }

        /// <summary>
        /// When HttpStatusCode is OK
        /// </summary>
        public virtual PostOKContent ContentOK
        {
            get
            {
                // Null when the status is not OK.
                return this.Content as PostOKContent;
            }
        }

    }
}
