/*
 * Sends the authenticated "domains/ownership" GET with an optional domain query parameter, through
 * the ApiClient passed in by DomainsResourceType. Get builds the URL first, then the request with
 * the client's OAuth token and any caller headers, then chooses a cancellation token and sends.
 * The raw reply is wrapped in a GetResponse without checking the status, leaving parsing to its
 * Content property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Domains.Ownership
{
	public class OwnershipResourceType
	{
		private readonly ApiClient proxy;

		internal OwnershipResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url
		{
			get { return "domains/ownership"; }
		}

		
		public async virtual Task<Melvimex.Communication.Api.Resources.Domains.Ownership.GetResponse> Get(string domain, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var url = "domains/ownership";
			var queryParamBuilder = string.Empty;

			// If GetAsString yields "example.com", the URL is
			// "domains/ownership?domain=example.com"; a null, empty or whitespace value sends no
			// query at all.
			if (!string.IsNullOrWhiteSpace(domain == null ? null : ApiClient.GetAsString(domain)))
			{
				queryParamBuilder += (queryParamBuilder.Any() ? "&" : string.Empty) + "domain=" + HttpUtility.UrlEncode(ApiClient.GetAsString(domain));
			}
			url += (queryParamBuilder.Any() ? "?" + queryParamBuilder : string.Empty);

			var request = new HttpRequestMessage(new HttpMethod("GET"), url);
			// Checked after the URL is built but before anything is sent; an empty token throws
			// InvalidOperationException.
			if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if (additionalHeaders != null)
			{
				foreach (var item in additionalHeaders)
				{
					request.Headers.Add(item.Key, item.Value);
				}
			}

			// The factory only runs when the caller passed no token, and it receives the finished
			// request.
			if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
			}

			HttpResponseMessage response;
			if (cancellationToken.HasValue)
			{
				response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
			}
			else
			{
				response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
			}
			return new Melvimex.Communication.Api.Resources.Domains.Ownership.GetResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
