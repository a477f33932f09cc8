/*
 * Entry point for the shares_in path. It sends no requests itself and builds one InShareUuid child
 * that shares its ApiClient; share-level calls are made through that child.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    public class SharesInResourceType {
        
        private readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.InShareUuidResourceType InShareUuid {
            get; private set;
        }
        
        internal SharesInResourceType(ApiClient proxy) {
            this.proxy = proxy;
            // Built right away, which in turn builds the whole subtree under one inbound share.
            this.InShareUuid = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.InShareUuidResourceType(proxy);
        }
        
        public string Url {
            get {
                return "shares_in";
            }
        }
    }
}
