/*
 * Sends the Jitp send POST to "delegations/jitp/send" with an email body, through the ApiClient
 * handed down by its parent. It attaches the client's OAuth token, adds caller headers, can report
 * a failing body through the client's callback, serializes the body as JSON and sends it. The
 * returned PostResponse holds the raw status, reason, headers and body whatever the status, so the
 * caller decides what counts as failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Delegations.Jitp.Send
{
	public class SendResourceType
	{
		private readonly ApiClient proxy;

		internal SendResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url
		{
			get { return "delegations/jitp/send"; }
		}

	
		public async virtual Task<Melvimex.Communication.Api.Resources.Delegations.Jitp.Send.PostResponse> Post(Melvimex.Communication.Api.Resources.Delegations.Jitp.Send.PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var url = "delegations/jitp/send";
		
			var request = new HttpRequestMessage(new HttpMethod("POST"), url);
			// An unset or empty token throws InvalidOperationException here, before any work on
			// the body.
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

			// The email is only checked when a callback is set; a failure is reported, not
			// enforced, and the body goes out unless the callback throws.
			if (this.proxy.OnValidationError != null && !contentBody.Validate())
			{
				this.proxy.OnValidationError(contentBody);
			}

			request.Content = new ObjectContent(typeof(Melvimex.Communication.Api.Resources.Delegations.Jitp.Send.PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

			// The factory runs last, so it sees the headers and JSON content already attached.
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
			return new Melvimex.Communication.Api.Resources.Delegations.Jitp.Send.PostResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
