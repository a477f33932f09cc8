/*
 * Empty marker created for a 200 archive reply without reading the body, so the archive itself
 * stays in RawContent.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content
{
    public class GetOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
            
    }
}
