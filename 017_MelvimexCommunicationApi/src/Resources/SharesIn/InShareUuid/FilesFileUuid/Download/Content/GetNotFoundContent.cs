/*
 * Member-less marker type that the sibling GetResponse deserializes a 404 body into, so callers
 * can tell the case apart through ContentNotFound.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content
{
    public class GetNotFoundContent: Melvimex.Communication.Api.Base.ResponseContent
    {
    
    }
}
