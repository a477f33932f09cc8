/*
 * Sends the "discovery/global/account" POST with an email body and returns a PostResponse whose
 * Content turns a 200 reply into PostOKContent carrying a domain. The steps match the other POST
 * resources: require the client's OAuth token, add caller headers, report a failing body to the
 * client's validation callback, serialize the body as JSON, choose a cancellation token, then
 * send. Instances are created by GlobalResourceType, which passes down the shared ApiClient.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Discovery.Global.Account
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
			get { return "discovery/global/account"; }
		}

	
		public async virtual Task<Melvimex.Communication.Api.Resources.Discovery.Global.Account.PostResponse> Post(Melvimex.Communication.Api.Resources.Discovery.Global.Account.PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var url = "discovery/global/account";
		
			var request = new HttpRequestMessage(new HttpMethod("POST"), url);
			// Without a non-empty token the call throws InvalidOperationException and nothing is
			// sent.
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

			// Short-circuit: with no callback set the body is never validated; with one set, a
			// null contentBody throws NullReferenceException here.
			if (this.proxy.OnValidationError != null && !contentBody.Validate())
			{
				this.proxy.OnValidationError(contentBody);
			}

			request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Discovery.Global.Account.PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

			if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
			}

			HttpResponseMessage response;
			// The caller's token wins over the factory's; with neither, the send runs with no
			// cancellation token.
			if (cancellationToken.HasValue)
			{
				response = await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
			}
			else
			{
				response = await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
			}
			return new Melvimex.Communication.Api.Resources.Discovery.Global.Account.PostResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
