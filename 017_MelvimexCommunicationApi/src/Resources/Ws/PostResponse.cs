using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Ws
{
    /// <summary>  
    /// The response for POST /ws  
    /// </summary>
    public class PostResponse : Api.Base.Response
    {
        private Api.Base.ResponseContent _typedContent;
        
        public override Api.Base.ResponseContent Content
        { 
            get
            {
                // An OK body is read once and cached. For any other status, Content stays null and
                // is checked again on each access.
                if (_typedContent != null)
                    return _typedContent;
                
                var status = this.StatusCode;
                if (status == HttpStatusCode.OK) 
                {
                    // This blocks synchronously on reading the body. With ResponseHeadersRead,
                    // this is where the body is actually read.
                    _typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                } 

                return _typedContent;
            }
        }
        
        /// <summary>
        /// Returns the content as PostOKContent if the service returned content with HTTP status OK, or null in any other case
        /// </summary>
        public virtual PostOKContent ContentOK  { get { return (Content as PostOKContent); } }  
    }
}
