/*
 * Turns the message-archive reply into a typed content object on first access to Content and
 * caches it. A 200 becomes a new empty GetOKContent, a 400 body is deserialized into
 * GetBadRequestContent, and every other status gives null. ContentOK and ContentBadRequest both
 * cast Content, so at most one of them is non-null.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content
{
    /// <summary>
    /// Response class for Melvimex API METHOD GET URL /shares_in/{in_share_uuid}/messages/{message_id}/files/download/content
    /// </summary>
    public class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        public override ResponseContent Content
        {
            get
            {
                // Once set, the cached object is returned without reading RawContent again.
                if (_typedContent != null) {
                    return _typedContent;
                }
                switch (this.StatusCode) {
                    
                    case HttpStatusCode.OK:
                                // The result is the empty marker type, so any archive bytes
                                // must be taken from RawContent instead.
                                _typedContent = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetOKContent();
                                break;
                    case HttpStatusCode.BadRequest:
                                // Blocks the calling thread until the error body is read and
                                // deserialized.
                                _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetBadRequestContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                    default:
                        // Statuses such as 403 or 404 are not mapped here, so Content returns null
                        // and the caller must check StatusCode.
                        break;
                }
                return _typedContent;
            }
        }
        private ResponseContent _typedContent;
        
    
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetOKContent ContentOK { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetOKContent;
            }
        }
        /// <summary>
        /// Null unless the status was 400.
        /// </summary>
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetBadRequestContent ContentBadRequest { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetBadRequestContent;
            }
        }
    }
}
