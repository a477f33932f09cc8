/*
 * Sends the token delegation POST to "delegations/jitp/delegation" through the shared ApiClient.
 * The call requires an OAuth token, can report a failing body through the client's error callback,
 * serializes the body as JSON and sends it. It returns a PostResponse that carries only the raw
 * status, headers and body. The steps run in a fixed order: headers, validation, content, then the
 * cancellation token, so the token factory sees the complete request.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation
{
	public class DelegationResourceType
	{
		private readonly ApiClient proxy;

		internal DelegationResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url
		{
			get { return "delegations/jitp/delegation"; }
		}

	
		public async virtual Task<Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation.PostResponse> Post(Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation.PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var url = "delegations/jitp/delegation";
		
			var request = new HttpRequestMessage(new HttpMethod("POST"), url);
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
					// Caller headers go in as request headers, so content headers such as
					// Content-Type are rejected by HttpRequestHeaders.Add.
					request.Headers.Add(item.Key, item.Value);
				}
			}

			// Validate is only called when a callback is set, and then a null contentBody throws;
			// unless the callback throws, a body that fails is still sent.
			if (this.proxy.OnValidationError != null && !contentBody.Validate())
			{
				this.proxy.OnValidationError(contentBody);
			}

			request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation.PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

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
			return new Melvimex.Communication.Api.Resources.Delegations.Jitp.Delegation.PostResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
