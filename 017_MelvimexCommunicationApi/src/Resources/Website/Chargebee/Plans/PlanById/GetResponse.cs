using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Website.Chargebee.Plans.PlanById
{
    /// <summary>  
    /// The response for GET /website/chargebee/plans/{plan_id}  
    /// </summary>
    public class GetResponse : Api.Base.Response
    {
        private Api.Base.ResponseContent _typedContent;
        
        public override Api.Base.ResponseContent Content
        { 
            get
            {
                // An OK body is read once and cached. Non-OK responses leave Content null, and it
                // is checked again on each access.
                if (_typedContent != null)
                    return _typedContent;
                
                var status = this.StatusCode;
                if (status == HttpStatusCode.OK) 
                {
                    // This blocks on the body read. With ResponseHeadersRead, the content is only
                    // fetched from the network at this point.
                    _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                } 

                return _typedContent;
            }
        }
        
        /// <summary>
        /// Returns the content as GetOKContent if the service returned content with HTTP status OK, or null in any other case
        /// </summary>
        public virtual GetOKContent ContentOK  { get { return (Content as GetOKContent); } }  
    }
}
