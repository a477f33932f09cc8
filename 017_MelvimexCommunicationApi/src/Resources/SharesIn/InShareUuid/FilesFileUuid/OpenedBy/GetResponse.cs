/*
 * Wraps the opened-by reply. On the first access to Content after a 200, it deserializes the body
 * into the opened-by GetOKContent and caches it; other statuses give null.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy
{
    /// <summary>
    /// Response class for Melvimex API METHOD GET URL /shares_in/{in_share_uuid}/files/{file_uuid}/opened_by
    /// </summary>
    public class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) {
                    return _typedContent;
                }
                switch (this.StatusCode) {
                    
                    case HttpStatusCode.OK:
                                // Blocks the calling thread until the body is read, and later
                                // accesses reuse the cached object.
                                _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                    default:
                        // Statuses such as 401 or 404 have no typed content here, so read
                        // StatusCode and RawContent instead.
                        break;
                }
                return _typedContent;
            }
        }
        private ResponseContent _typedContent;
        
    
        /// <summary>
        /// Null for any status other than 200.
        /// </summary>
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.GetOKContent ContentOK { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.GetOKContent;
            }
        }
    }
}
