/*
 * Entry point for the organization's domain email collection: it lists domains with email enabled
 * and configures a new one, each through an authenticated request on the shared ApiClient. The
 * constructor also builds the DomainByName sub-resource with the same client, so per-domain calls
 * use the same token and cancellation factory. Both operations build the message, require a token,
 * add caller headers, optionally validate and attach a JSON body, then send and wrap the raw
 * reply. Neither throws on HTTP error statuses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.DomainEmail
{
#region Resource
	public class DomainEmailResourceType
	{
		#region Sub-resources
		/// <summary>
		/// Created once in the constructor; the private setter stops callers from swapping it.
		/// </summary>
		public Melvimex.Communication.Api.Resources.Organization.DomainEmail.DomainByName.DomainByNameResourceType DomainByName { get; private set; }
		#endregion
		
		#region Constructor
		private readonly ApiClient proxy;
		/// <summary>
		/// Internal, so only code in this assembly that holds an ApiClient can build it.
		/// </summary>
		internal DomainEmailResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			// Uses this instance's proxy, so a token set on the client applies at both levels.
			this.DomainByName = new Melvimex.Communication.Api.Resources.Organization.DomainEmail.DomainByName.DomainByNameResourceType(proxy);
		}
		#endregion
		
		#region Operations

		/// <summary>
		/// Relative URL for this resource
		/// </summary>
		public string Url => "organization/domain_email";		
		/// <summary>
		/// Returns a list of domains with email enabled for which the user is part of the organization that owns the domain.
		/// </summary>
		public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			#region Url
			// The path has no placeholders, so no argument check comes before the token check.
			var url = "organization/domain_email";
			#endregion
			// request message for operation
			var message = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
			
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				message.Headers.Add("Authorization", $"Bearer {proxy.OAuthAccessToken}");
			}
			else
			{
				// Thrown before sending whenever the token is null or empty.
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if (additionalHeaders != null)
			{
				foreach (var additionalHeader in additionalHeaders)
				{
					message.Headers.Add(additionalHeader.Key, additionalHeader.Value);
				}
			}
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory is not null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(message);
			}
			var responseMessage = cancellationToken.HasValue
				? await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
				: await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
				
			// GetResponse reads the body only for status 200, as GetOKContent with an Items
			// collection.
			var response = new GetResponse();
			
			response.StatusCode = responseMessage.StatusCode;
			response.RawContent = responseMessage.Content;
			response.RawHeaders = responseMessage.Headers;
			response.ReasonPhrase = responseMessage.ReasonPhrase;
			
			return response;
		}

		/// <summary>
		/// Configure a new domain email
		/// </summary>
		public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			#region Url
			var url = "organization/domain_email";
			#endregion
			// request message for operation
			var message = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
			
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
			// Validation runs only if a hook is set; a failed check calls the hook, and the POST
			// is still sent unless the hook throws.
			if (proxy.OnValidationError is not null && !contentBody.Validate())
			{
				proxy.OnValidationError(contentBody);
			}
			// The body is serialized as JSON and declared as PostRequestParameter.
			message.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());
			// This runs after the body is set, so a factory-made token can take the full message
			// into account.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory is not null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(message);
			}
			var responseMessage = cancellationToken.HasValue
				? await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
				: await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
				
			// PostResponse decodes PostOKContent only when Content is read and the status is 200.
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
