/*
 * Supplies the relative path for the organization email-as-default-verification endpoint and keeps
 * the ApiClient shared by OrganizationResourceType.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailAsDefaultVerification
{
	public class EmailAsDefaultVerificationResourceType
	{
		private readonly ApiClient proxy;
		
		internal EmailAsDefaultVerificationResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// A constant made of the parent path "organization" plus one underscore-separated segment.
	    /// The class declares no request methods, so it only carries this path.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "organization/email_as_default_verification"; 
            }
        }
    
	}
    
}
