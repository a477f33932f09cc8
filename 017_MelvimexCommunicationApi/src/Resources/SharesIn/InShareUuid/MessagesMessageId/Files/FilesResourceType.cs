/*
 * Represents the files path under a message of an inbound share. It sends nothing itself and only
 * leads on to the Download child, which receives the same ApiClient.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    public class FilesResourceType {
        
        private readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.DownloadResourceType Download {
            get; private set;
        }
        
        internal FilesResourceType(ApiClient proxy) {
            this.proxy = proxy;
            this.Download = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.DownloadResourceType(proxy);
        }
        
        /// <summary>
        /// Returns the raw template; anyone who uses it must substitute in_share_uuid and
        /// message_id themselves.
        /// </summary>
        public string Url {
            get {
                return "shares_in/{in_share_uuid}/messages/{message_id}/files";
            }
        }
    }
}
