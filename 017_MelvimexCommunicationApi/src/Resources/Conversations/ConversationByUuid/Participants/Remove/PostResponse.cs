/*
 * Adds no members of its own to Response, so callers read the status and raw content.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Remove
{
    public class PostResponse : Response
    {
    }
}
