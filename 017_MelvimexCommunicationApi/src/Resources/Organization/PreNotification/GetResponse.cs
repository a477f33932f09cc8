/*
 * Wraps the reply to a pre-notification read. For status 200 only, it parses the body into
 * GetOKContent on first access to Content and caches the result. Every other status yields null.
 */
using System.Net.Http;
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.PreNotification
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent;


                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks the calling thread until the body has been read and deserialized.
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Returns null for a non-200 reply, since Content is null then.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return this.Content as GetOKContent; } }
    }
} // Melvimex.Communication.Api.Resources.Organization.PreNotification
