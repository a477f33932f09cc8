/*
 * Wraps the /authentication/multifactor/backupcodes endpoint. Get sends an optional token in the
 * query string, Post sends a JSON body holding a token, and Download exposes the nested download
 * resource. Both methods follow the same sequence: build a relative path, require the shared
 * ApiClient's OAuthAccessToken and add it as a Bearer header, copy any extra headers, take a
 * cancellation token from the caller or from DefaultCancelTokenFactory, then send through
 * proxy.Client. The raw reply is wrapped in a typed response that deserializes its body on first
 * access. No status code is checked here, so a failed call returns a response rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes
{
    #region Usings

    #endregion

    public class BackupcodesResourceType
    {
        #region Constructors

        /// <summary>
        /// Shared ApiClient that supplies the client, access token, default cancellation factory,
        /// await setting and validation hook for every call; the same instance is handed to
        /// Download.
        /// </summary>
        private readonly ApiClient proxy;
        internal BackupcodesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Download is created once here and reused, so every caller of this resource gets the
            // same child instance bound to the same ApiClient.
            this.Download = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.Download.DownloadResourceType(proxy);
        }
        #endregion

        #region Sub resources

        /// <returns>
		/// Download backupcodes resource
		/// </returns>
        public Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.Download.DownloadResourceType Download { get; private set; }

        #endregion

        #region Paths

        // Url of BackupcodesResourceType
        // Path /authentication/multifactor/backupcodes
        public string Url
        {
            // Matches the path literal built inside Get and Post; it has no leading slash, so it
            // stays a relative path.
            get { return "authentication/multifactor/backupcodes"; }
        }
        #endregion

        #region Path Functions

        // Action GET on path /authentication/multifactor/backupcodes
        public virtual async Task<GetResponse> Get(
            // Parameter token: given by parameter token url parameter Verification token of currently active authentication factor
            string token,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Create url
            var uri = "authentication/multifactor/backupcodes";

            // Attach query parameter 
            string queryParameters = string.Empty;
            // A null or whitespace token adds nothing, so the request carries no query string.
            // Otherwise the token is URL-encoded, for example "a b/c" becomes token=a+b%2fc. No
            // "&" is added because queryParameters is still empty at this point.
            queryParameters += string.IsNullOrWhiteSpace(token == null ? null : (ApiClient.GetAsString(token))) ? "" : ((queryParameters.Any()) ? "&" : "") + $"token={System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(token))}";
            // Any() on a string is true when it has characters, so "?" is added only when a
            // parameter was appended, for example
            // authentication/multifactor/backupcodes?token=abc.
            uri += queryParameters.Any() ? "?" + queryParameters : "";

            // Create HttpRequestMessage
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod("GET"), uri);

            #region Authentication
            // The access token check runs before any header or network work; a null or empty token
            // throws InvalidOperationException and nothing is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                message.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);

            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            #endregion

            HttpResponseMessage response;
            #region Set additional headers
            if (additionalHeaders != null)
            {
                foreach (var headerEntry in additionalHeaders)
                {
                    // HttpRequestHeaders.Add rejects content headers such as Content-Type and
                    // malformed values by throwing, so such an entry aborts the call before
                    // sending.
                    message.Headers.Add(headerEntry.Key, headerEntry.Value);
                }
            }
            #endregion
            #region Default cancellation token
            // A token passed by the caller always wins. The factory is asked only when none was
            // given, and it receives the finished message so it can inspect the method and path.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message);
            }
            #endregion

            // Execute request
            if (cancellationToken.HasValue)
            {
                // completionOption decides when SendAsync returns: ResponseContentRead, the
                // default, returns after the body is buffered, and ResponseHeadersRead returns
                // after the headers only. ConfigAwait controls whether the continuation resumes on
                // the captured context.
                response = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The HttpContent is kept unread; GetResponse.Content deserializes it later, and only
            // for 200 OK.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        // Action POST on path /authentication/multifactor/backupcodes
        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Create url
            var uri = "authentication/multifactor/backupcodes";

            // Create HttpRequestMessage
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod("POST"), uri);

            #region Authentication
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                message.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);

            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            #endregion

            HttpResponseMessage response;
            #region Set additional headers
            if (additionalHeaders != null)
            {
                foreach (var headerEntry in additionalHeaders)
                {
                    message.Headers.Add(headerEntry.Key, headerEntry.Value);
                }
            }
            #endregion





            
            #region Add content

            // Validate runs only when an OnValidationError handler is set. A failed check just
            // calls the handler, and the request is still sent unless the handler throws.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }

			// ObjectContent serializes contentBody as JSON through JsonMediaTypeFormatter, using
			// the JsonProperty names and leaving out a null Token.
			message.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			
			#endregion

            #region Default cancellation token
            // This step comes after the body is attached, so the factory sees the complete request
            // including its content.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message);
            }
            #endregion

            // Execute request
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Statuses other than success are returned, not thrown; PostResponse.Content parses a
            // 200 body into PostOKContent when it is first read.
            return new PostResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        #endregion

    }
}
