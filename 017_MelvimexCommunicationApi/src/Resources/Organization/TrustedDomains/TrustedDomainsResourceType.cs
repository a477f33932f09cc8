/*
 * Supplies the relative path for the organization trusted domains endpoint and keeps the ApiClient
 * passed in by OrganizationResourceType.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.TrustedDomains
{
	public class TrustedDomainsResourceType
	{
		private readonly ApiClient proxy;
		
		internal TrustedDomainsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// A constant made of the parent path "organization" plus one segment. The class declares
	    /// no request methods, so only this path is exposed.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "organization/trusted_domains"; 
            }
        }
    
	}
    
}
