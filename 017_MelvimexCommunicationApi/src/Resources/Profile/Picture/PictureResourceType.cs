/*
 * Sends authenticated requests for the current user's profile picture: Post uploads raw bytes from
 * a caller-supplied stream, and Delete removes the picture. Both methods follow the same steps
 * against the shared ApiClient. Each builds a request for the relative path, adds the bearer token
 * or throws, and copies any extra headers. It then attaches content where there is a body, picks a
 * cancellation token and sends. The reply's status, headers and body are wrapped in a typed
 * response without the status being inspected.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


namespace Melvimex.Communication.Api.Resources.Profile.Picture
{
    public class PictureResourceType
    {
        /// <summary>
        /// Shared client holding the HttpClient, access token and defaults; both methods read these
        /// settings at call time, not at construction.
        /// </summary>
        readonly private ApiClient proxy;

        /// <summary>
        /// Internal, so instances come from inside the library, such as ProfileResourceType's
        /// constructor, which passes its own client.
        /// </summary>
        internal PictureResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// The base url of the operation
        /// </summary>
        public string Url
        {
            get { return "profile/picture"; }
        }
        
        /// <summary>
        /// ProfileupdateProfilePicturePost
        /// </summary>
        /// <remarks>
        /// Update current user's profile picture
        /// </remarks>
        /// <param name="contentBody"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns></returns>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Relative path, resolved against the HttpClient's BaseAddress when the request is
            // sent; Url returns the same string.
            var tempPath = "profile/picture";
            var uri = tempPath;


            var request = new HttpRequestMessage(new HttpMethod("POST"), uri);
            
            // Checked before anything is sent: a null or empty token throws
            // InvalidOperationException and no request goes out.
            if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken)) 
            {
              request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            } 
            else 
            {
              throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Extra headers go on the request headers, which reject content header names such as
            // Content-Type.
            if (additionalHeaders != null) {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            // The stream is wrapped, not copied, and is read while SendAsync runs, so it must stay
            // open until the returned task completes. A null contentBody fails here with
            // NullReferenceException.
            request.Content = new StreamContent(contentBody.DataStream);
            // A null ContentLength leaves no explicit length set.
            request.Content.Headers.ContentLength = contentBody.ContentLength;
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            // A caller-supplied token wins; otherwise the client's factory may supply one, and it
            // sees the finished request including its content.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
            // With the default ResponseContentRead the body is buffered before this await
            // finishes. Non-success status codes do not throw, so callers must check StatusCode.
            var response = cancellationToken.HasValue
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);;
            return new PostResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase=response.ReasonPhrase

            };
        }
        
        /// <summary>
        /// ProfiledeleteProfilePictureDelete
        /// </summary>
        /// <remarks>
        /// Delete current user's profile picture
        /// </remarks>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns></returns>
        public virtual async Task<DeleteResponse> Delete(CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var tempPath = "profile/picture";
            var uri = tempPath;


            // Same sequence as Post but with the DELETE method and no content; the token, header
            // and cancellation rules are identical.
            var request = new HttpRequestMessage(new HttpMethod("DELETE"), uri);
            
            if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken)) 
            {
              request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            } 
            else 
            {
              throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null) {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
            var response = cancellationToken.HasValue
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);;
            return new DeleteResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase=response.ReasonPhrase

            };
        }
    }
}
