/*
 * Holds the shared ApiClient and the URL template for a single user enabled-service entry; it
 * sends no requests itself.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.User.MedvrijEnabledServices.MedvrijEnabledServiceId
{
    public class MedvrijEnabledServiceIdResourceType
    {
        readonly ApiClient proxy;
        
        
        internal MedvrijEnabledServiceIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// The braced placeholder is returned as is, not filled in.
        /// </summary>
        public string Url
        {
            get
            {
                return "connected_services/user/medvrij_enabled_services/{medvrij_enabled_service_id}";
            }
        }
    }
}
