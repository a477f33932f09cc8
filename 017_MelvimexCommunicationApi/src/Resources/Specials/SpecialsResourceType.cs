/*
 * Entry point for the specials resource. It builds one instance of each of five child resources,
 * all sharing the given ApiClient, and sends the authenticated GET that lists specials. The list
 * request has no path parameters and requires the client's OAuth access token. It returns the raw
 * reply wrapped in GetResponse, whose Content parses a 200 body later.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.Specials.SpecialByUuid;
using Melvimex.Communication.Api.Resources.Specials.MessageDefinitions;
using Melvimex.Communication.Api.Resources.Specials.Flow;
using Melvimex.Communication.Api.Resources.Specials.FlowInitiations;
using Melvimex.Communication.Api.Resources.Specials.Organization;

namespace Melvimex.Communication.Api.Resources.Specials
{
	public class SpecialsResourceType
	{
		private readonly ApiClient proxy;
		
		public SpecialByUuidResourceType SpecialByUuid
		{
		    get;
		    private set;
		}
		
		public MessageDefinitionsResourceType MessageDefinitions
		{
		    get;
		    private set;
		}
		
		public FlowResourceType Flow
		{
		    get;
		    private set;
		}
		
		public FlowInitiationsResourceType FlowInitiations
		{
		    get;
		    private set;
		}
		
		public OrganizationResourceType Organization
		{
		    get;
		    private set;
		}
		
		/// <summary>
		/// Internal, so instances come from within this assembly, and every child gets the same
		/// proxy passed here.
		/// </summary>
		internal SpecialsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			
			this.SpecialByUuid = new SpecialByUuidResourceType(proxy);
			this.MessageDefinitions = new MessageDefinitionsResourceType(proxy);
			this.Flow = new FlowResourceType(proxy);
			this.FlowInitiations = new FlowInitiationsResourceType(proxy);
			this.Organization = new OrganizationResourceType(proxy);
		}
		
		
		public string Url
		{
		    // No placeholder here, so Url and the request path are the same fixed string.
		    get { return $"specials"; } 
		}
		
		public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = default(Dictionary<string, string>))
		{
			var uri_builder = $"specials";
			
			
			HttpRequestMessage request_message = new HttpRequestMessage(new HttpMethod("GET"), uri_builder);
			
			
			// A null or empty token throws InvalidOperationException before anything is sent;
			// otherwise the token goes out as a Bearer Authorization header.
			if(!String.IsNullOrEmpty(proxy.OAuthAccessToken))
				request_message.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
			else throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			
			if(additionalHeaders != null)
			{
				foreach(var header in additionalHeaders)
				{
					request_message.Headers.Add(header.Key, header.Value);
				}
			}
			
			// The default factory applies only when the caller passed no token, and it receives
			// the request with all headers already set.
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
				cancellationToken = proxy.DefaultCancelTokenFactory(request_message);
			
			HttpResponseMessage response_message;
			if (cancellationToken != null)
				response_message = await proxy.Client.SendAsync(request_message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			else
				response_message = await proxy.Client.SendAsync(request_message, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			// Non-success statuses come back here like any other, so callers check StatusCode
			// before relying on ContentOK.
			return new GetResponse()
			{
				StatusCode = response_message.StatusCode,
				RawContent = response_message.Content,
				RawHeaders = response_message.Headers,
				ReasonPhrase = response_message.ReasonPhrase
			};
		}
	}
}
