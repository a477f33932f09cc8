/*
 * Result of deleting a session; it declares only a parameterless constructor over Response.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid
{
    public class DeleteResponse : Response
    {
        public DeleteResponse(): base()
        {}
    }
}
