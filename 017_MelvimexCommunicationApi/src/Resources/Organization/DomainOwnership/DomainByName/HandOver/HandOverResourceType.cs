using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName.HandOver
{
#region Resource
	/// <summary>
	/// The hand-over action on an owned domain. It uses the ApiClient given by its parent resource.
	/// </summary>
	public class HandOverResourceType
	{
		#region Constructor
		private readonly ApiClient proxy;
		internal HandOverResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		#endregion
		
		#region Operations

		/// <summary>
		/// Relative URL for this resource
		/// </summary>
		public string Url => "organization/domain_ownership/{domain_name}/hand_over";		
		/// <summary>
		/// The domain must be owned and a DMARC set up to work. 
		/// Upon successful operation, it enables inbound direct delivery for the organization that owns the specified domain name 
		/// and remaining domains are associated to that organization too.
		/// </summary>
		public virtual async Task<PostResponse> Post(string domainName, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			#region Url
			var url = "organization/domain_ownership/{domain_name}/hand_over";

			// domainName is part of the request url
			if (string.IsNullOrWhiteSpace(domainName?.ToString()))
			{
				throw new ArgumentException($"Uri parameter {nameof(domainName)} cannot be null or empty!");
			}
			// For "example.com" the path becomes
			// "organization/domain_ownership/example.com/hand_over". Whitespace-only names were
			// rejected above.
			url = url.Replace("{domain_name}", domainName.ToString());
				
			#endregion
			// request message for operation
			var message = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
			
			// A missing token throws before anything is sent.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				message.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			// No Content is attached, so this POST has no body.
			if (additionalHeaders != null)
			{
				foreach (var additionalHeader in additionalHeaders)
				{
					message.Headers.Add(additionalHeader.Key, additionalHeader.Value);
				}
			}
			// An explicit token wins. The factory receives the message without a body.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory is not null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(message);
			}
			var responseMessage = cancellationToken.HasValue
				? await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
				: await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
				
			// Non-success statuses are returned, not thrown. This response declares no typed
			// content.
			var response = new PostResponse();
			
			response.StatusCode = responseMessage.StatusCode;
			response.RawContent = responseMessage.Content;
			response.RawHeaders = responseMessage.Headers;
			response.ReasonPhrase = responseMessage.ReasonPhrase;
			
			return response;
		}

		#endregion
	}
#endregion
}
