/*
 * Sends the "discovery/account" POST with an email body through the shared ApiClient and returns
 * the raw reply as a PostResponse, which parses no typed body. The request needs the client's
 * OAuth token and takes extra caller headers. A body that fails Validate is reported to the
 * client's callback without stopping the send. Cancellation comes from the caller if given, else
 * from the client's factory, else none.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Discovery.Account
{
	public class AccountResourceType
	{
		private readonly ApiClient proxy;

		internal AccountResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url
		{
			get { return "discovery/account"; }
		}

	
		public async virtual Task<Melvimex.Communication.Api.Resources.Discovery.Account.PostResponse> Post(Melvimex.Communication.Api.Resources.Discovery.Account.PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var url = "discovery/account";
		
			var request = new HttpRequestMessage(new HttpMethod("POST"), url);
			if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			// Header names must be request headers; content headers such as Content-Type make
			// HttpRequestHeaders.Add throw.
			if (additionalHeaders != null)
			{
				foreach (var item in additionalHeaders)
				{
					request.Headers.Add(item.Key, item.Value);
				}
			}

			if (this.proxy.OnValidationError != null && !contentBody.Validate())
			{
				this.proxy.OnValidationError(contentBody);
			}

			// Serialized as JSON from the declared parameter type; set before the cancel-token
			// factory runs, so the factory sees the body.
			request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Discovery.Account.PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

			if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
			}

			HttpResponseMessage response;
			// completionOption decides whether SendAsync returns after the whole body is buffered
			// (the default) or as soon as the headers arrive.
			if (cancellationToken.HasValue)
			{
				response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
			}
			else
			{
				response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
			}
			return new Melvimex.Communication.Api.Resources.Discovery.Account.PostResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
