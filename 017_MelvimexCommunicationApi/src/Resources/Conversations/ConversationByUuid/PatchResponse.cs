/*
 * Adds nothing to Response, so callers read the status, headers and raw body.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid
{
    public class PatchResponse : Response
    {
    }
}
