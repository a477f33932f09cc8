/*
 * Sends the authenticated "domains" GET, optionally filtered by an email query parameter, and is
 * the parent of the Ownership resource, which it builds on the same ApiClient. Get first builds
 * the URL from the email, then creates the request and attaches the client's OAuth token and
 * caller headers. It then picks a cancellation token and sends. The reply comes back as a
 * GetResponse regardless of status, with its body parsed as GetOKContent only on 200 OK.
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

namespace Melvimex.Communication.Api.Resources.Domains
{
	public class DomainsResourceType
	{
		private readonly ApiClient proxy;

		public Melvimex.Communication.Api.Resources.Domains.Ownership.OwnershipResourceType Ownership { get; private set; }

		internal DomainsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Ownership = new Melvimex.Communication.Api.Resources.Domains.Ownership.OwnershipResourceType(proxy);
		}

		public string Url
		{
			get { return "domains"; }
		}

		
		public async virtual Task<Melvimex.Communication.Api.Resources.Domains.GetResponse> Get(string email, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var url = "domains";
			var queryParamBuilder = string.Empty;

			if (!string.IsNullOrWhiteSpace(email == null ? null : ApiClient.GetAsString(email)))
			{
				// Any() on the string checks that it is non-empty, so an '&' is only written
				// between parameters, never before the first.
				queryParamBuilder += (queryParamBuilder.Any() ? "&" : string.Empty) + "email=" + HttpUtility.UrlEncode(ApiClient.GetAsString(email));
			}
			url += (queryParamBuilder.Any() ? "?" + queryParamBuilder : string.Empty);

			var request = new HttpRequestMessage(new HttpMethod("GET"), url);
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
			return new Melvimex.Communication.Api.Resources.Domains.GetResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
