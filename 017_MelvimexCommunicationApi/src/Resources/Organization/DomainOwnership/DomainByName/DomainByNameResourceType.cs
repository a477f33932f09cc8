/*
 * Handles one domain by name: a DELETE on its ownership path, plus two sub-resources, HandOver and
 * ForceJoin, built with the same ApiClient. The delete follows the shared request pattern. It
 * checks the domain name, requires an OAuth token, adds caller headers and resolves a cancellation
 * token. It then sends the request and copies the reply into a DeleteResponse without checking its
 * status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName
{
#region Resource
	public class DomainByNameResourceType
	{
		#region Sub-resources
		public Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName.HandOver.HandOverResourceType HandOver { get; private set; }
		public Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName.ForceJoin.ForceJoinResourceType ForceJoin { get; private set; }
		#endregion
		
		#region Constructor
		/// <summary>
		/// Shared with both sub-resources, so all three send through the same client and token.
		/// </summary>
		private readonly ApiClient proxy;
		internal DomainByNameResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			// Sub-resources are built eagerly in the constructor, each bound to this proxy.
			this.HandOver = new Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName.HandOver.HandOverResourceType(proxy);
			this.ForceJoin = new Melvimex.Communication.Api.Resources.Organization.DomainOwnership.DomainByName.ForceJoin.ForceJoinResourceType(proxy);
		}
		#endregion
		
		#region Operations

		/// <summary>
		/// Relative URL for this resource
		/// </summary>
		public string Url => "organization/domain_ownership/{domain_name}";		
		/// <summary>
		/// Reverts back to a state of not owning the domain. Might move all accounts within a domain back to direct delivery.
		/// </summary>
		public virtual async Task<DeleteResponse> Delete(string domainName, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			#region Url
			// Example: "example.com" gives organization/domain_ownership/example.com.
			var url = "organization/domain_ownership/{domain_name}";

			// domainName is part of the request url
			if (string.IsNullOrWhiteSpace(domainName?.ToString()))
			{
				// Null or whitespace-only names throw here, before the token is checked.
				throw new ArgumentException($"Uri parameter {nameof(domainName)} cannot be null or empty!");
			}
			url = url.Replace("{domain_name}", domainName.ToString());
				
			#endregion
			// request message for operation
			var message = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), url);
			
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				message.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if (additionalHeaders != null)
			{
				foreach (var additionalHeader in additionalHeaders)
				{
					message.Headers.Add(additionalHeader.Key, additionalHeader.Value);
				}
			}
			// A token passed by the caller wins; otherwise the client's factory, if set, derives
			// one from this message.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory is not null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(message);
			}
			// HTTP error statuses come back in the response rather than as exceptions.
			var responseMessage = cancellationToken.HasValue
				? await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
				: await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
				
			var response = new DeleteResponse();
			
			response.StatusCode = responseMessage.StatusCode;
			// The reply's content is handed over unread.
			response.RawContent = responseMessage.Content;
			response.RawHeaders = responseMessage.Headers;
			response.ReasonPhrase = responseMessage.ReasonPhrase;
			
			return response;
		}

		#endregion
	}
#endregion
}
