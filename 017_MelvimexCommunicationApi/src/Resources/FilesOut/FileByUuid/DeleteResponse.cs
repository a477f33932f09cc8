/*
 * Result of deleting one outgoing file; it adds nothing to Response, so callers get only status,
 * headers and raw content.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid;
using Melvimex.Communication.Api.Base;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid
{
    public class DeleteResponse : Response
    {
        public DeleteResponse()
        {
        }
    }
}
