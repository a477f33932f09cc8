/*
 * Result of a POST on a file's multipart path; it adds nothing to Response, so only raw status,
 * headers and content are available.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using Melvimex.Communication.Api.Base;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart
{
    public class PostResponse : Response
    {
        public PostResponse()
        {
        }
    }
}
