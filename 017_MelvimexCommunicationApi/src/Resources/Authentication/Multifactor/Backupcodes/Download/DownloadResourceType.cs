/*
 * Wraps GET /authentication/multifactor/backupcodes/download and holds the nested Content
 * resource. Get follows the same steps as the parent resource's Get: an optional URL-encoded token
 * in the query string, a mandatory Bearer token from the shared ApiClient, extra headers, a
 * cancellation token from the caller or the factory, then SendAsync. The result is this
 * namespace's GetResponse, which reads a 200 body as a GetOKContent carrying a token field.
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

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.Download
{
    #region Usings

    #endregion

    public class DownloadResourceType
    {
        #region Constructors

        private readonly ApiClient proxy;
        internal DownloadResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Content is created once and shares this resource's ApiClient.
            this.Content = new Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.Download.Content.ContentResourceType(proxy);
        }
        #endregion

        #region Sub resources

        /// <returns>
		/// Download backupcodes resource
		/// </returns>
        public Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.Download.Content.ContentResourceType Content { get; private set; }

        #endregion

        #region Paths

        // Url of DownloadResourceType
        // Path /authentication/multifactor/backupcodes/download
        public string Url
        {
            // Matches the path literal used inside Get.
            get { return "authentication/multifactor/backupcodes/download"; }
        }
        #endregion

        #region Path Functions

        // Action GET on path /authentication/multifactor/backupcodes/download
        public virtual async Task<GetResponse> Get(
            // Parameter token: given by parameter token url parameter Verification token of currently active authentication factor
            string token,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Create url
            var uri = "authentication/multifactor/backupcodes/download";

            // Attach query parameter 
            string queryParameters = string.Empty;
            // The token is left out when it is null or whitespace; otherwise it is URL-encoded,
            // for example "x=y" is sent as token=x%3dy.
            queryParameters += string.IsNullOrWhiteSpace(token == null ? null : (ApiClient.GetAsString(token))) ? "" : ((queryParameters.Any()) ? "&" : "") + $"token={System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(token))}";
            // This yields authentication/multifactor/backupcodes/download?token=... or the bare
            // path when there is no token.
            uri += queryParameters.Any() ? "?" + queryParameters : "";

            // Create HttpRequestMessage
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod("GET"), uri);

            #region Authentication
            // A null or empty OAuthAccessToken throws before the request is built any further or
            // sent.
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
                    // Content headers or malformed values make Add throw, which ends the call
                    // before sending.
                    message.Headers.Add(headerEntry.Key, headerEntry.Value);
                }
            }
            #endregion
            #region Default cancellation token
            // The factory is consulted only when the caller supplied no token, and it sees the
            // finished message.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message);
            }
            #endregion

            // Execute request
            if (cancellationToken.HasValue)
            {
                // ResponseContentRead buffers the whole body before returning; ResponseHeadersRead
                // returns once the headers arrive.
                response = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Statuses other than success are returned, not thrown; the body is parsed later by
            // GetResponse.Content.
            return new GetResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        #endregion

    }
}
