/*
 * Forms the website/chargebee/plans node of the resource tree. It keeps the ApiClient it is given
 * and creates its PlanById child with that same client, so requests made deeper in the tree share
 * its HttpClient and bearer token.
 */
using Melvimex.Communication.Api.Resources.Website.Chargebee.Plans;
using Newtonsoft.Json; 
using Melvimex.Communication.Api.Base; 
using System.Net.Http; 

namespace Melvimex.Communication.Api.Resources.Website.Chargebee.Plans
{
    /// <summary>
    /// Service operations for website/chargebee/plans
    /// </summary>
    public class PlansResourceType 
    {
        private readonly ApiClient proxy;

        internal PlansResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			this.PlanById = new Melvimex.Communication.Api.Resources.Website.Chargebee.Plans.PlanById.PlanByIdResourceType(proxy);
        }

        /// <summary>
        /// The relative path has no leading slash. It resolves under the client's BaseAddress,
        /// which the constructors always end with "/".
        /// </summary>
        public string Url
        {
            get { return "website/chargebee/plans"; }
        }
		
		
        /// <summary>  
        /// Gets an instance of the planByid resource service client
        /// </summary>
        public Melvimex.Communication.Api.Resources.Website.Chargebee.Plans.PlanById.PlanByIdResourceType PlanById { get; private set; }
    }
}
