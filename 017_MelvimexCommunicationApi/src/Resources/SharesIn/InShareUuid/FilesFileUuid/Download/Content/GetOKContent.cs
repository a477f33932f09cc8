/*
 * Member-less marker that GetResponse creates for a 200 reply without reading the body, so the
 * file bytes stay in RawContent.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content
{
    public class GetOKContent: Melvimex.Communication.Api.Base.ResponseContent
    {
            
    }
}
