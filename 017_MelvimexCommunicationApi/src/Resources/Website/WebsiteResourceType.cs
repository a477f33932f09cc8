using Melvimex.Communication.Api.Resources.Website.Chargebee;
using Newtonsoft.Json; 
using Melvimex.Communication.Api.Base; 
using System.Net.Http; 

namespace Melvimex.Communication.Api.Resources.Website
{
    /// <summary>
    /// Service operations for website
    /// </summary>
    public class WebsiteResourceType 
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// The child resource tree below website is built once, when this client is created, and
        /// shares the same ApiClient.
        /// </summary>
        internal WebsiteResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			this.Chargebee = new Melvimex.Communication.Api.Resources.Website.Chargebee.ChargebeeResourceType(proxy);
        }

        public string Url
        {
            get { return "website"; }
        }
		
		
        /// <summary>  
        /// Gets an instance of the chargebee resource service client
        /// </summary>
        public Melvimex.Communication.Api.Resources.Website.Chargebee.ChargebeeResourceType Chargebee { get; private set; }
    }
}
