/*
 * Result of DELETE conversations/{conversation_uuid}. It adds nothing to the base response, so no
 * typed body is parsed.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid
{
    public class DeleteResponse: Melvimex.Communication.Api.Base.Response
    {
    }
}
