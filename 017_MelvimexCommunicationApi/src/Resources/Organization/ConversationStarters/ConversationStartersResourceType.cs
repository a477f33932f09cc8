/*
 * Supplies the relative path for the organization conversation starters endpoint and keeps the
 * ApiClient that OrganizationResourceType shares with every child resource.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.ConversationStarters
{
	public class ConversationStartersResourceType
	{
		private readonly ApiClient proxy;
		
		internal ConversationStartersResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// A constant made of the parent path "organization" plus one segment. The class declares
	    /// no request methods, so it only carries this path.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "organization/conversation_starters"; 
            }
        }
    
	}
    
}
