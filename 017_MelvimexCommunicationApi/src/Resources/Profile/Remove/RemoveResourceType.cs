/*
 * Sends the authenticated POST that removes the current user's profile, with a JSON body holding
 * the password. The body is validated only when the shared ApiClient has a validation callback. It
 * is then serialized and sent, and the raw reply is wrapped without its status being checked.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


namespace Melvimex.Communication.Api.Resources.Profile.Remove
{
    public class RemoveResourceType
    {
        readonly private ApiClient proxy;

        /// <summary>
        /// Internal; ProfileResourceType creates it with the shared client.
        /// </summary>
        internal RemoveResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// The base url of the operation
        /// </summary>
        public string Url
        {
            get { return "profile/remove"; }
        }
        
        /// <summary>
        /// ProfilegetRemovePost
        /// </summary>
        /// <remarks>
        /// Remove profile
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
            // Relative path, resolved against the HttpClient's BaseAddress.
            var tempPath = "profile/remove";
            var uri = tempPath;


            var request = new HttpRequestMessage(new HttpMethod("POST"), uri);
            
            // A null or empty token throws InvalidOperationException and nothing is sent.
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
            // Validate runs only if OnValidationError is set; on failure the callback gets the
            // body, and sending continues afterwards unless the callback throws. When the callback
            // is set, a null contentBody throws NullReferenceException here.
            if (this.proxy.OnValidationError != null && !contentBody.Validate()) {
                this.proxy.OnValidationError(contentBody);
            }
            // Serialized by Json.NET through JsonMediaTypeFormatter, so the password goes out
            // under the name set by JsonProperty.
            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // Runs after the body is attached, so a default token factory sees the full request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
            // A rejected removal comes back as a normal response; inspect StatusCode.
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
    }
}
