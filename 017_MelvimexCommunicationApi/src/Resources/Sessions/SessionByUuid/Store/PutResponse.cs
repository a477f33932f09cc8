/*
 * Result of storing a token; unlike GetResponse, it declares no typed content.
 */
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store
{
    public class PutResponse : Response
    {
        public PutResponse(): base()
        {}
    }
}
