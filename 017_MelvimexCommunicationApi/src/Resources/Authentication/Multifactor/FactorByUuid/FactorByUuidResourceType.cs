/*
 * Addresses one multifactor factor by its uuid under /authentication/multifactor/{factor_uuid}.
 * Post sends a JSON body with a response string and returns a PostResponse whose OK body carries
 * scope and flags. Delete sends an optional token in the query string. Both methods first put the
 * uuid into the path template, rejecting a missing value with ArgumentException, then require the
 * shared ApiClient's OAuth access token, add extra headers, pick a cancellation token from the
 * caller or DefaultCancelTokenFactory, and send through proxy.Client. Neither method checks the
 * status code.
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

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid
{
    #region Usings

    #endregion

    public class FactorByUuidResourceType
    {
        #region Constructors

        private readonly ApiClient proxy;
        internal FactorByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        #endregion

        #region Paths

        // Url of Factor_by_uuidResourceType
        // Path /authentication/multifactor/{factor_uuid}
        public string Url
        {
            // This is the template with its placeholder; each call replaces {factor_uuid} in its
            // own local copy, so this value never changes.
            get { return "authentication/multifactor/{factor_uuid}"; }
        }
        #endregion

        #region Path Functions

        // Action POST on path /authentication/multifactor/{factor_uuid}
        public virtual async Task<PostResponse> Post(
            // Parameter factorUuid: given by parameter factor_uuid url parameter 
            string factorUuid,
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Create url
            var uri = "authentication/multifactor/{factor_uuid}";

            // Verify required parameter
            if (string.IsNullOrWhiteSpace(factorUuid?.ToString()))
            {
                // Null, empty or whitespace uuids are rejected before the access token check, so a
                // missing uuid reports ArgumentException even when no access token is set.
                throw new System.ArgumentException($"Uri parameter {nameof(factorUuid)} cannot be null or empty!");
            }

            // Replace inserts the value as given, for example "f1" gives
            // authentication/multifactor/f1.
            uri = uri.Replace("{factor_uuid}", factorUuid.ToString());

            // Create HttpRequestMessage
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod("POST"), uri);

            #region Authentication
            // A null or empty access token throws InvalidOperationException and nothing is sent.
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
                    // Content headers or malformed values make Add throw before the request goes
                    // out.
                    message.Headers.Add(headerEntry.Key, headerEntry.Value);
                }
            }
            #endregion





            
            #region Add content

            // As PostRequestParameter.Validate stands, it returns true, so the handler is not
            // called for this body type. Validate is not run at all when no handler is set.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }

			// Serialized as JSON through JsonMediaTypeFormatter; a null Response property is left
			// out of the body.
			message.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			
			#endregion

            #region Default cancellation token
            // The factory runs after the body is attached, so it sees the complete request, and
            // only when the caller passed no token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message);
            }
            #endregion

            // Execute request
            if (cancellationToken.HasValue)
            {
                // completionOption chooses between buffering the whole body and returning after
                // the headers; ConfigAwait sets the continuation context.
                response = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // The response is wrapped without being read; PostResponse.Content parses a 200 body
            // into PostOKContent.
            return new PostResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        // Action DELETE on path /authentication/multifactor/{factor_uuid}
        public virtual async Task<DeleteResponse> Delete(
            // Parameter factorUuid: given by parameter factor_uuid url parameter 
            string factorUuid,
            // Parameter token: given by parameter token url parameter Verification token of currently active authentication factor
            string token,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Create url
            var uri = "authentication/multifactor/{factor_uuid}";

            // Verify required parameter
            if (string.IsNullOrWhiteSpace(factorUuid?.ToString()))
            {
                // Same uuid rule as Post, checked before the access token.
                throw new System.ArgumentException($"Uri parameter {nameof(factorUuid)} cannot be null or empty!");
            }

            // The path is completed before the query is appended, for example
            // authentication/multifactor/f1?token=abc.
            uri = uri.Replace("{factor_uuid}", factorUuid.ToString());

            // Attach query parameter 
            string queryParameters = string.Empty;
            // A null or whitespace token adds no query string; otherwise it is URL-encoded, so a
            // space becomes "+" and "/" becomes %2f.
            queryParameters += string.IsNullOrWhiteSpace(token == null ? null : (ApiClient.GetAsString(token))) ? "" : ((queryParameters.Any()) ? "&" : "") + $"token={System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(token))}";
            uri += queryParameters.Any() ? "?" + queryParameters : "";

            // Create HttpRequestMessage
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod("DELETE"), uri);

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
            #region Default cancellation token
            // A token from the caller takes precedence; the factory is asked only when none was
            // given.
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

            // DeleteResponse adds no typed content, so callers read StatusCode or RawContent
            // directly.
            return new DeleteResponse { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }

        #endregion

    }
}
