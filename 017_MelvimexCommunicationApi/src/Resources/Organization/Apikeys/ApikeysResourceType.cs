/*
 * Supplies the relative path for the organization API keys endpoint and keeps the shared ApiClient
 * passed in by OrganizationResourceType's constructor.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys
{
	public class ApikeysResourceType
	{
		private readonly ApiClient proxy;
		
		internal ApikeysResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// A constant made of the parent path "organization" and one segment. No request method
	    /// here builds or sends it.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "organization/apikeys"; 
            }
        }
    
	}
    
}
