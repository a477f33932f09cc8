/*
 * Turns the raw reply of the file-content download into a typed content object, chosen by status
 * code and built on first access. A 200 gets a new empty GetOKContent without touching the body,
 * while 403 and 404 bodies are deserialized into their marker types. ContentOK, ContentForbidden
 * and ContentNotFound all go through Content and cast the result, so at most one of them is
 * non-null.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content
{
    /// <summary>
    /// Response class for Melvimex API METHOD GET URL /shares_in/{in_share_uuid}/files/{file_uuid}/download/content
    /// </summary>
    public class GetResponse: Melvimex.Communication.Api.Base.Response
    {
        public override ResponseContent Content
        {
            get
            {
                // Once set, the cached object is returned without touching RawContent again.
                if (_typedContent != null) {
                    return _typedContent;
                }
                switch (this.StatusCode) {
                    
                    case HttpStatusCode.OK:
                                _typedContent = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetOKContent();
                                break;
                    case HttpStatusCode.Forbidden:
                                // Blocks the calling thread until the body is read and
                                // deserialized. ConfigureAwait(false) keeps the continuation off
                                // the caller's context while it waits.
                                _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetForbiddenContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                    case HttpStatusCode.NotFound:
                                _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetNotFoundContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                    // Any other status, such as 401 or 500, caches nothing and leaves Content
                    // null, so read StatusCode and RawContent instead.
                    default:
                        break;
                }
                return _typedContent;
            }
        }
        private ResponseContent _typedContent;
        
    
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetOKContent ContentOK { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetOKContent;
            }
        }
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetForbiddenContent ContentForbidden { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetForbiddenContent;
            }
        }
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetNotFoundContent ContentNotFound { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetNotFoundContent;
            }
        }
    }
}
