/*
 * Wraps the file-metadata reply and parses a 200 body into GetOKContent on first access to
 * Content, caching the result. Any other status yields null from both Content and ContentOK.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid
{
    /// <summary>
    /// Response class for Melvimex API METHOD GET URL /shares_in/{in_share_uuid}/files/{file_uuid}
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
                                // Blocks the calling thread until the body has been read and
                                // deserialized.
                                _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                    // Nothing is cached for other statuses, so each access re-runs the switch and
                    // returns null.
                    default:
                        break;
                }
                return _typedContent;
            }
        }
        private ResponseContent _typedContent;
        
    
        /// <summary>
        /// Null unless the status was 200.
        /// </summary>
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.GetOKContent ContentOK { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.GetOKContent;
            }
        }
    }
}
