/*
 * Exposes the "delegations" endpoint and is the parent of the Delegates and Jitp resources. It
 * builds both children on the same ApiClient, so a token or setting changed on that client reaches
 * the whole branch. Get builds an authenticated GET, adds any caller headers, settles on a
 * cancellation token and sends the request through the client. The reply is wrapped in a
 * GetResponse without looking at the status, so error codes come back as values rather than
 * exceptions. The body is only parsed later, when its Content is read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Delegations
{
	public class DelegationsResourceType
	{
		private readonly ApiClient proxy;

		public Melvimex.Communication.Api.Resources.Delegations.Delegates.DelegatesResourceType Delegates { get; private set; }

		public Melvimex.Communication.Api.Resources.Delegations.Jitp.JitpResourceType Jitp { get; private set; }

		internal DelegationsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Delegates = new Melvimex.Communication.Api.Resources.Delegations.Delegates.DelegatesResourceType(proxy);
			this.Jitp = new Melvimex.Communication.Api.Resources.Delegations.Jitp.JitpResourceType(proxy);
		}

		public string Url
		{
			get { return "delegations"; }
		}

		
		public async virtual Task<Melvimex.Communication.Api.Resources.Delegations.GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var url = "delegations";
		
			var request = new HttpRequestMessage(new HttpMethod("GET"), url);
			// A null or empty token ends the call with InvalidOperationException before any
			// request is sent.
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

			// A token passed by the caller always wins; otherwise the client's factory, if set,
			// gets the finished request and supplies one.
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
			return new Melvimex.Communication.Api.Resources.Delegations.GetResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
