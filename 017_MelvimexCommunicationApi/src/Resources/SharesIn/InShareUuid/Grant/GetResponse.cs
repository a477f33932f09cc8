/*
 * Wraps the grant reply. On the first Content access after a 200, it reads the body into the grant
 * GetOKContent and caches it; other statuses yield null.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant
{
    /// <summary>
    /// Response class for Melvimex API METHOD GET URL /shares_in/{in_share_uuid}/grant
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
                                // Blocks the calling thread until the body is deserialized.
                                _typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                    default:
                        // Nothing is cached for non-200 statuses, so each access re-runs the
                        // switch and returns null.
                        break;
                }
                return _typedContent;
            }
        }
        private ResponseContent _typedContent;
        
    
        /// <summary>
        /// Null unless the status was 200, because it casts Content.
        /// </summary>
        public virtual Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant.GetOKContent ContentOK { 
            get
            {
                return this.Content as Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant.GetOKContent;
            }
        }
    }
}
