/*
 * Supplies the relative path for the organization logo endpoint and keeps the ApiClient passed in
 * by OrganizationResourceType's constructor.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.Logo
{
	public class LogoResourceType
	{
		private readonly ApiClient proxy;
		
		internal LogoResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// A constant made of the parent path "organization" plus one segment. No request methods
	    /// are declared on this class.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "organization/logo"; 
            }
        }
    
	}
    
}
