/*
 * Client wrapper for the OAuth-secured stats/usage/accounts resource. Get turns the time scale
 * into a query string, requires a bearer token, adds caller headers and sends the GET through the
 * ApiClient's HttpClient. It wraps the unread reply in a GetResponse, whose Content property reads
 * the OK body on demand.
 */
namespace Melvimex.Communication.Api.Resources.Stats.Usage.Accounts
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Net;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Base;
    using Models;
    using Base.Authentication;
    using Base.Serialization;
    
    /// <summary>
	/// Accounts
	/// </summary>
	public class AccountsResourceType
    {
        private readonly ApiClient proxy;

        internal AccountsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

		public string Url
		{
			get
			{
				return "stats/usage/accounts";
			}
		}

		public virtual async System.Threading.Tasks.Task<GetResponse> Get(ETimeScale timeScale, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string,string> additionalHeaders = null)
		{
			var requestUri = this.Url;
			var queryStringParameters = string.Empty;
			// The parameter is added only when its converted text is not blank, and it gets a
			// leading & only if earlier parameters exist. With a scale that converts to T the URI
			// becomes stats/usage/accounts?timeScale=T; with blank text it stays
			// stats/usage/accounts.
			queryStringParameters += string.IsNullOrWhiteSpace(ApiClient.GetAsString(timeScale)) ? "" : (queryStringParameters.Any() ? "&" : "") + "timeScale=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(timeScale));
			requestUri += queryStringParameters.Any() ? "?" + queryStringParameters : "";
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), requestUri);
			// This check runs after the URI is built but before anything is sent, so a null or
			// empty access token throws InvalidOperationException.
			if (string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
			if (additionalHeaders != null)
			{
				foreach (var header in additionalHeaders)
				{
					request.Headers.Add(header.Key, header.Value);
				}
			}
			HttpResponseMessage responseMessage;
            // A caller-supplied cancellation token takes precedence over the ApiClient's default
            // factory.
            if(!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
			if(cancellationToken.HasValue)
			{
				responseMessage = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
			}
			else
			{
				responseMessage = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
			}
			// The status is not checked, and the body is left unread until GetResponse.Content is
			// first used.
			return new GetResponse
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase
			};
		}
		
    }
}
