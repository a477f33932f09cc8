/*
 * Result of clearing a session's store; it declares nothing beyond Response.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store
{
    public class DeleteResponse : Response
    {
        public DeleteResponse(): base()
        {}
    }
}
