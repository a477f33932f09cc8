/*
 * Sends the two requests on the fixed route "accounts/functional": a GET that lists entries and a
 * POST that creates one from a PostRequestParameter. Both require the shared ApiClient's bearer
 * token, append the caller's headers, take a cancellation token from the argument or the client's
 * factory, and wrap the raw reply in a response object that parses its body later. The POST also
 * offers its body to the client's validation hook before serializing it as JSON.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Accounts;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;




namespace Melvimex.Communication.Api.Resources.Accounts.Functional
{
	public class FunctionalResourceType
	{
		/// <summary>
		/// Shared client; its token, HttpClient, cancellation factory, validation hook and
		/// ConfigAwait flag are read on each call rather than copied at construction.
		/// </summary>
		private readonly ApiClient proxy;

		internal FunctionalResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

        // ReSharper disable once InconsistentNaming
        public string Url
        {
			// Both methods send to this same literal; it has no placeholders, so neither method
			// needs argument checks.
			get { return "accounts/functional"; }
		}

		/// <summary>
		/// Lists all functional accounts in the tenant.
		/// </summary>
		public virtual async Task<GetResponse> Get(
			System.Nullable<CancellationToken> cancellationToken = default(System.Nullable<CancellationToken>),
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null )
		{
			// The route is relative and resolves against the HttpClient's base address.
			string url = "accounts/functional";
			var request = new HttpRequestMessage(new HttpMethod("GET"), url);

			// A null or empty token throws before any header or network work is done.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

            // Add any additional headers
            if (additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            // A caller-supplied token takes precedence; the factory runs only when none is given,
            // and it receives the fully built request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;

			if (cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			// The reply is wrapped whatever its status; GetResponse.Content parses a 200 body as
			// GetOKContent.
			return new GetResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}
	
		/// <param name="contentBody">The data to send in the body of the http request</param>
		/// <summary>
		/// Adds a new functional account.
		/// </summary>
		public virtual async Task<PostResponse> Post(
			PostRequestParameter contentBody,
			System.Nullable<CancellationToken> cancellationToken = default(System.Nullable<CancellationToken>),
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null )
		{
			string url = "accounts/functional";
			var request = new HttpRequestMessage(new HttpMethod("POST"), url);

			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

            // Add any additional headers
            if (additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            // Validate the data we're about to send...
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                // A failed check only calls the hook; the body is still sent afterwards. When the
                // hook is set, a null contentBody throws from the Validate call.
                proxy.OnValidationError(contentBody);
            }
            // Email and FullName have no null-handling setting, so a missing value is sent as JSON
            // null.
            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;

			if (cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			// A 200 body is parsed on demand by PostResponse as PostOKContent.
			return new PostResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	
	}
}
