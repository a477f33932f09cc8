/*
 * Builds and sends authenticated HTTP requests for a single account addressed by its UUID, and
 * exposes that account's sub-resources as properties. Get, Put and Delete each fill the
 * account_uuid placeholder, require a bearer token from the shared ApiClient, copy any extra
 * headers, choose a cancellation token, send through the client's HttpClient and wrap the raw
 * reply in a response object. Put also offers a PutRequestParameter to the client's validation
 * hook and then serializes it as JSON. Reading the reply body into typed content is left to the
 * response classes.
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
using Melvimex.Communication.Api.Resources.Accounts.AccountByUuid;
using Melvimex.Communication.Api.Enums;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid
{
    using AdminRoles;
    using Aliases;
    using Delegates;
    using Merge;
    using Multifactor;
    using Profile;
    using Password;
    using Sessions;
    using ToFunctional;
    using ToRegular;

    /// <summary>
    /// Handles the "accounts/{account_uuid}" route; the constructor is internal, so only code in
    /// this assembly creates instances and supplies the ApiClient.
    /// </summary>
    public class AccountByUuidResourceType
	{
		/// <summary>
		/// Shared client that every call reads for the access token, the HttpClient, the default
		/// cancellation factory, the validation hook and the ConfigureAwait flag.
		/// </summary>
		private readonly ApiClient proxy;

		internal AccountByUuidResourceType(ApiClient proxy)
		{
			// All ten sub-resources receive this same ApiClient, so a new token or setting on it
			// applies to every one of them at once.
			this.proxy = proxy;
			this.AdminRoles = new AdminRoles.AdminRolesResourceType(proxy);
			this.Aliases = new Aliases.AliasesResourceType(proxy);
			this.Delegates = new Delegates.DelegatesResourceType(proxy);
			this.Merge = new Merge.MergeResourceType(proxy);
			this.Multifactor = new Multifactor.MultifactorResourceType(proxy);
			this.Profile = new Profile.ProfileResourceType(proxy);
			this.Password = new Password.PasswordResourceType(proxy);
			this.Sessions = new Sessions.SessionsResourceType(proxy);
			this.ToFunctional = new ToFunctional.ToFunctionalResourceType(proxy);
			this.ToRegular = new ToRegular.ToRegularResourceType(proxy);
		}

        public AdminRolesResourceType AdminRoles { get; private set; }
        public AliasesResourceType Aliases { get; private set; }
        public DelegatesResourceType Delegates { get; private set; }
        public MergeResourceType Merge { get; private set; }
        public MultifactorResourceType Multifactor { get; private set; }
        public ProfileResourceType Profile { get; private set; }
        public PasswordResourceType Password { get; private set; }
        public SessionsResourceType Sessions { get; private set; }
        public ToFunctionalResourceType ToFunctional { get; private set; }
        public ToRegularResourceType ToRegular { get; private set; }
		
        /// <summary>
        /// Returns the template with its placeholder unfilled; the methods below build their URLs
        /// from the same literal.
        /// </summary>
        public string Url
        {
			get { return "accounts/{account_uuid}"; }
		}

		/// <param name="accountUuid">The UUID of the account to get.</param>
		/// <summary>
		/// Get the account by its UUID.
		/// </summary>
		public virtual async Task<GetResponse> Get(
			string accountUuid,
			System.Nullable<CancellationToken> cancellationToken = default(System.Nullable<CancellationToken>),
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null )
		{
			string url = "accounts/{account_uuid}";

			// Null, empty and whitespace-only values such as "  " are rejected before any request
			// object is built.
			if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
			{
				throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}

			// The UUID is inserted as given: "abc-123" yields the relative URL "accounts/abc-123",
			// which resolves against the HttpClient's base address when sent.
			url = url.Replace("{account_uuid}", accountUuid.ToString());
			var request = new HttpRequestMessage(new HttpMethod("GET"), url);

			// The token is checked on every call, so it can be set or replaced on the client
			// between calls; a null or empty token throws before anything is sent.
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
                // Each pair goes through HttpRequestHeaders.Add, which throws for names that may
                // not appear on a request, such as Content-Type, so such a header aborts the call
                // before sending.
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            // A token passed by the caller always wins; only when none is given does the client's
            // factory, if set, receive the finished request to derive one, and with neither the
            // send has no cancellation.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;

			if (cancellationToken.HasValue)
			{
				// The ApiClient's ConfigAwait flag decides whether the continuation resumes on the
				// captured context, for every call made through it.
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			// Every status, including 404 or 500, is returned rather than thrown; the body is not
			// deserialized here but later, on demand, through GetResponse.Content.
			return new GetResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}
		/// <param name="accountUuid">The UUID of the account to edit.</param>
		/// <param name="contentBody">The data to send in the body of the http request</param>
		/// <summary>
		/// Edits an account.
		/// </summary>
		public virtual async Task<PutResponse> Put(
			string accountUuid,
			PutRequestParameter contentBody,
			System.Nullable<CancellationToken> cancellationToken = default(System.Nullable<CancellationToken>),
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null )
		{
			string url = "accounts/{account_uuid}";

			if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
			{
				throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}

			url = url.Replace("{account_uuid}", accountUuid.ToString());
			var request = new HttpRequestMessage(new HttpMethod("PUT"), url);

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
                proxy.OnValidationError(contentBody);
            }
            // The JSON formatter honours the JsonProperty settings, so unset optional fields are
            // omitted: a body with only Active = false is sent as {"active":false}.
            request.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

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

			// A 200 reply is later parsed as PutOKContent by PutResponse; other statuses give no
			// typed content.
			return new PutResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}
		/// <param name="accountUuid">The UUID of the account to delete.</param>
		/// <summary>
		/// Deletes the account.
		/// </summary>
		public virtual async Task<DeleteResponse> Delete(
			string accountUuid,
			System.Nullable<CancellationToken> cancellationToken = default(System.Nullable<CancellationToken>),
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null )
		{
			// Delete sends no body; the reply is wrapped without checking its status, so the
			// caller reads StatusCode to learn the outcome.
			string url = "accounts/{account_uuid}";

			if (string.IsNullOrWhiteSpace(accountUuid?.ToString()))
			{
				throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}

			url = url.Replace("{account_uuid}", accountUuid.ToString());
			var request = new HttpRequestMessage(new HttpMethod("DELETE"), url);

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

			// DeleteResponse adds no typed content, so any reply body is available only through
			// RawContent.
			return new DeleteResponse()
			{
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
			};
		}

	}
}
