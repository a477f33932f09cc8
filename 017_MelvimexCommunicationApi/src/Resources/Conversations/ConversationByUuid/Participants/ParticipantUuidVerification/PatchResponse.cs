/*
 * Wraps the reply to the verification PATCH. The first read of Content turns a 200 body into
 * PatchOKContent and caches it.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.ParticipantUuidVerification
{
    public class PatchResponse : Response
    {

        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                if(_typedContent != null)
                    return _typedContent;

                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Parsing blocks the calling thread until the body is read. Any other
                        // status leaves the cache null, so ContentOK then yields null.
                        _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual PatchOKContent ContentOK { get { return Content as PatchOKContent; } }

    }
}
