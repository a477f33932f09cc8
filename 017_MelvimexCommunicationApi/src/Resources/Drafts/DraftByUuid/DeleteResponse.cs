/*
 * Result type of the draft DELETE call; it adds nothing to Response.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
namespace Melvimex.Communication.Api.Resources.Drafts.DraftByUuid {
    public class DeleteResponse : Response {
    }
}
