/*
 * Represents the user's enabled-services collection as a path holder: it keeps the ApiClient and
 * passes it to the per-entry child resource, but sends no request of its own.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Resources.ConnectedServices.User.MedvrijEnabledServices.MedvrijEnabledServiceId;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.User.MedvrijEnabledServices
{
    public class MedvrijEnabledServicesResourceType
    {
        readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.ConnectedServices.User.MedvrijEnabledServices.MedvrijEnabledServiceId.MedvrijEnabledServiceIdResourceType MedvrijEnabledServiceId { get; private set; }
        
        /// <summary>
        /// The child is created once here and holds the same client reference, so later changes to
        /// that client's token or settings apply to both.
        /// </summary>
        internal MedvrijEnabledServicesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            MedvrijEnabledServiceId = new Melvimex.Communication.Api.Resources.ConnectedServices.User.MedvrijEnabledServices.MedvrijEnabledServiceId.MedvrijEnabledServiceIdResourceType(proxy);
        }
        
        public string Url
        {
            get
            {
                return "connected_services/user/medvrij_enabled_services";
            }
        }
    }
}
