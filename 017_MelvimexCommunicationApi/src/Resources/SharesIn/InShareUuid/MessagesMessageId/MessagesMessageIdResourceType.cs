/*
 * Stands for one message inside an inbound share and is only a step in the chain
 * MessagesMessageId, Files, Download, Content. Each object in that chain is built once, up front,
 * with the shared ApiClient.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    public class MessagesMessageIdResourceType {
        
        private readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.FilesResourceType Files {
            get; private set;
        }
        
        internal MessagesMessageIdResourceType(ApiClient proxy) {
            this.proxy = proxy;
            this.Files = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.FilesResourceType(proxy);
        }
        
        /// <summary>
        /// Returns the template only; no method in this class fills in message_id.
        /// </summary>
        public string Url {
            get {
                return "shares_in/{in_share_uuid}/messages/{message_id}";
            }
        }
    }
}
