/*
 * Wraps the reply to a conversation starter PUT and parses a 200 body into PutOKContent once, when
 * Content is first read.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.ConversationStarters.ConversationStarterUuid
{
    /// <Summary>
    /// HTTP Response Messages for Put
    /// </Summary>
    public class PutResponse: Response
    {
        private ResponseContent _typedContent;
        public override ResponseContent Content
        {
            get
            {
                // Only non-null results are cached, so non-200 replies re-run the switch and give
                // null on every access.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                        {
                            case HttpStatusCode.OK:
                                // Waits synchronously for the body read and parse.
                                // ConfigureAwait(false) applies to the inner task.
                                _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                        }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null for any status other than 200.
        /// </summary>
        public virtual PutOKContent ContentOK { get { return Content as PutOKContent; } }

    }
}
