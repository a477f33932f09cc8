/*
 * Reply type for the self-delivery POST; it adds nothing to Response, so callers read the status
 * and raw content set by SelfResourceType.
 */
using Newtonsoft.Json;

using System.Net.Http;
using System.Web;
using System.Net.Http.Headers;

using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.Self
{
    public class PostResponse : Response
    {

        public PostResponse() : base()
        {
        }
    }
}
