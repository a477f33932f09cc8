using Melvimex.Communication.Api.Resources.Website.Chargebee.Plans;

namespace Melvimex.Communication.Api.Resources.Website.Chargebee
{
    /// <summary>
    /// Service operations for website/chargebee
    /// </summary>
    public class ChargebeeResourceType 
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Builds the plans child client with the same ApiClient as the parent.
        /// </summary>
        internal ChargebeeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			this.Plans = new Melvimex.Communication.Api.Resources.Website.Chargebee.Plans.PlansResourceType(proxy);
        }

        public string Url
        {
            get { return "website/chargebee"; }
        }
		
		
        /// <summary>  
        /// Gets an instance of the plans resource service client
        /// </summary>
        public Melvimex.Communication.Api.Resources.Website.Chargebee.Plans.PlansResourceType Plans { get; private set; }
    }
}
