using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api;

namespace Melvimex.Communication.Api.Resources.Accounts.Invites.InviteByUuid
{
    /// <summary>
    /// Invite
    /// </summary>
    public  class DeleteResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}
