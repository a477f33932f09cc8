/*
 * Roots the connected-services part of the API: the constructor hands one ApiClient to two child
 * resource objects, Organization and User, so every request made through either of them uses the
 * same client, token and settings.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Resources.ConnectedServices.Organization;
using Melvimex.Communication.Api.Resources.ConnectedServices.User;

namespace Melvimex.Communication.Api.Resources.ConnectedServices
{
    public class ConnectedServicesResourceType
    {
        readonly ApiClient proxy;
        
        public Melvimex.Communication.Api.Resources.ConnectedServices.Organization.OrganizationResourceType Organization { get; private set; }
        public Melvimex.Communication.Api.Resources.ConnectedServices.User.UserResourceType User { get; private set; }
        
        /// <summary>
        /// Both children are built eagerly, once per instance, and their setters are private, so
        /// they stay fixed after construction.
        /// </summary>
        internal ConnectedServicesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            Organization = new Melvimex.Communication.Api.Resources.ConnectedServices.Organization.OrganizationResourceType(proxy);
            User = new Melvimex.Communication.Api.Resources.ConnectedServices.User.UserResourceType(proxy);
        }
        
        public string Url
        {
            get
            {
                return "connected_services";
            }
        }
    }
}
