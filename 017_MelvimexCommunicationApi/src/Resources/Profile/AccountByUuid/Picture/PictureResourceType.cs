/*
 * Uploads or deletes the picture of one account. Post and Delete fill the account id into the same
 * path template, require a bearer token, and add the caller's headers. Post also attaches the
 * caller's stream as a raw binary body. Both then choose a cancellation token, send through the
 * shared ApiClient, and wrap the status, headers and content without reading the body.
 * PostRequestParameter carries the stream and its declared length. PostResponse adds no members to
 * Response.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Picture
{
	public class PictureResourceType
	{
		private readonly ApiClient proxy;
		
		internal PictureResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
	
	    /// <summary>
	    /// This value still contains the {account_uuid} placeholder. Post and Delete substitute it
	    /// themselves rather than reading this property.
	    /// </summary>
	    public string Url
        {
            get 
            {
                return "profile/{account_uuid}/picture"; 
            }
        }
    
                        /// <summary>
        /// POST - 
        /// </summary>
        public virtual async Task<PostResponse> Post(string accountUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "profile/{account_uuid}/picture";
            // The whitespace check runs before anything else, so a bad id throws ArgumentException
            // even when no token is set.
            if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) 
            {
                throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            }
            // The id is not escaped. A value such as "a/b" would add an extra path segment, so
            // callers must pass a plain identifier.
            uri = uri.Replace("{account_uuid}", accountUuid.ToString());
            var request = new HttpRequestMessage(new HttpMethod("POST"), uri);

            // This check comes after the id check. A missing token therefore surfaces as
            // InvalidOperationException only for a valid id.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

                                    if (additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

              
              // StreamContent reads the caller's stream from its current position while the
              // request is sent. The stream must stay open and unread until SendAsync completes. A
              // null contentBody throws NullReferenceException here, and a null DataStream is
              // rejected by the StreamContent constructor.
              request.Content = new StreamContent(contentBody.DataStream);
              // The value is sent as the Content-Length header, so it must equal the number of
              // bytes the stream will yield from its current position. For example, a 2048-byte
              // image read from position 0 needs 2048.
              request.Content.Headers.ContentLength = contentBody.ContentLength;
              // Set after the content is created because these headers belong to the content
              // object. Adding Content-Type through additionalHeaders would be rejected on the
              // request headers.
              request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");


            // The token is chosen after the body is attached, so a DefaultCancelTokenFactory can
            // take the upload into account, for example by reading the content length.
            if (!cancellationToken.HasValue)
            {
                if (proxy.DefaultCancelTokenFactory != null)
                {
                    cancellationToken = proxy.DefaultCancelTokenFactory(request);
                }
            }

            // With the default ResponseContentRead option, the await completes only after the
            // reply body has been buffered.
            var response = cancellationToken.HasValue
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            var result = new PostResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
            
            return result;

    	}

                        /// <summary>
        /// DELETE - 
        /// </summary>
        public virtual async Task<DeleteResponse> Delete(string accountUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Same template and id checks as Post. Delete sends no body.
            string uri = "profile/{account_uuid}/picture";
            if (string.IsNullOrWhiteSpace(accountUuid?.ToString())) 
            {
                throw new ArgumentException("Uri parameter accountUuid cannot be null or empty!");
            }
            uri = uri.Replace("{account_uuid}", accountUuid.ToString());
            var request = new HttpRequestMessage(new HttpMethod("DELETE"), uri);

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

                                    if (additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

              

            if (!cancellationToken.HasValue)
            {
                if (proxy.DefaultCancelTokenFactory != null)
                {
                    cancellationToken = proxy.DefaultCancelTokenFactory(request);
                }
            }

            var response = cancellationToken.HasValue
                ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // DeleteResponse receives the same four raw fields as the other responses, with no
            // status check.
            var result = new DeleteResponse()
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
            
            return result;

    	}

    }

	/// <summary>
	/// A plain holder for the upload. Post reads both properties once, when it builds the request
	/// content.
	/// </summary>
	public class PostRequestParameter
	{
        public Stream DataStream { get; set; } 
        /// <summary>
        /// Nullable because it is assigned directly to the nullable ContentLength header.
        /// </summary>
        public long? ContentLength { get; set; } 
	}

	/// <summary>
	/// Declares nothing of its own. The raw StatusCode, RawContent, RawHeaders and ReasonPhrase set
	/// by Post come from Response.
	/// </summary>
	public class PostResponse : Response
	{

	}
    
}
