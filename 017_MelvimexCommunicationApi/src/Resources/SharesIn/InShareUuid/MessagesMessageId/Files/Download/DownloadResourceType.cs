/*
 * Represents the files/download path under a message of an inbound share. It has no request
 * methods of its own and only offers a Content child, built with the same ApiClient.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    public class DownloadResourceType {
        
        private readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.ContentResourceType Content {
            get; private set;
        }
        
        internal DownloadResourceType(ApiClient proxy) {
            this.proxy = proxy;
            // The child shares this object's ApiClient, so settings made on the client also reach
            // requests sent through Content.
            this.Content = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.ContentResourceType(proxy);
        }
        
        /// <summary>
        /// Returns a template; the in_share_uuid and message_id placeholders are not filled in
        /// here.
        /// </summary>
        public string Url {
            get {
                return "shares_in/{in_share_uuid}/messages/{message_id}/files/download";
            }
        }
    }
}
