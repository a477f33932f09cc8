/*
 * Supplies the relative path for the organization admin roles endpoint and keeps the ApiClient
 * that OrganizationResourceType passes in when it builds the whole organization tree.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.AdminRoles
{
	public class AdminRolesResourceType
	{
		private readonly ApiClient proxy;
		
		internal AdminRolesResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// Returns a constant: the parent path "organization" plus one segment. The class declares
	    /// no request methods of its own.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "organization/admin_roles"; 
            }
        }
    
	}
    
}
