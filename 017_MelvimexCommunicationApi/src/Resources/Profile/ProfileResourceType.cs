/*
 * Entry point for the profile endpoints: it reads and updates the current profile and exposes the
 * account-by-UUID, picture, progress and remove sub-resources. All of them share one ApiClient, so
 * the access token, HttpClient and defaults set there apply to each call made through this tree.
 * Get and Post follow the same steps. Each builds a request for the relative path, adds the bearer
 * token or throws, copies extra headers and attaches content when there is a body. It then chooses
 * a cancellation token, sends, and wraps the raw reply without checking its status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

using Melvimex.Communication.Api.Resources.Profile.AccountByUuid;
using Melvimex.Communication.Api.Resources.Profile.Picture;
using Melvimex.Communication.Api.Resources.Profile.Progress;
using Melvimex.Communication.Api.Resources.Profile.Remove;

namespace Melvimex.Communication.Api.Resources.Profile
{
    public class ProfileResourceType
    {
        /// <summary>
        /// Kept for this type's own calls; the same instance is handed to each sub-resource.
        /// </summary>
        readonly private ApiClient proxy;


        /// <summary>
        /// Set only in the constructor, so the property returns the same object on every read.
        /// </summary>
        private AccountByUuidResourceType _accountByUuid;
        public AccountByUuidResourceType AccountByUuid => _accountByUuid;

        private PictureResourceType _picture;
        public PictureResourceType Picture => _picture;

        private ProgressResourceType _progress;
        public ProgressResourceType Progress => _progress;

        private RemoveResourceType _remove;
        public RemoveResourceType Remove => _remove;

        /// <summary>
        /// Builds every sub-resource eagerly, so none of the four properties is null after
        /// construction.
        /// </summary>
        internal ProfileResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this._accountByUuid = new AccountByUuidResourceType(proxy);
            this._picture = new PictureResourceType(proxy);
            this._progress = new ProgressResourceType(proxy);
            this._remove = new RemoveResourceType(proxy);
        }
        
        /// <summary>
        /// The base url of the operation
        /// </summary>
        public string Url
        {
            get { return "profile"; }
        }
        
        /// <summary>
        /// ProfileGet
        /// </summary>
        /// <remarks>
        /// Get the current users profile
        /// </remarks>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns></returns>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Relative path, resolved against the HttpClient's BaseAddress at send time.
            var tempPath = "profile";
            var uri = tempPath;


            var request = new HttpRequestMessage(new HttpMethod("GET"), uri);
            
            // A null or empty token throws InvalidOperationException before any request is sent.
            if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken)) 
            {
              request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            } 
            else 
            {
              throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Added to the request headers, which reject content header names such as
            // Content-Type.
            if (additionalHeaders != null) {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            // An explicit token wins; otherwise the client's factory may supply one based on the
            // request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
            // Status codes are not checked, so 4xx and 5xx replies come back as ordinary
            // responses.
            var response = cancellationToken.HasValue
                ? await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait)
                : await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(this.proxy.ConfigAwait);;
            return new GetResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase=response.ReasonPhrase

            };
        }
        
        /// <summary>
        /// ProfilePost
        /// </summary>
        /// <param name="contentBody"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns></returns>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Unqualified PostRequestParameter and PostResponse mean this namespace's own types.
            // Names declared in the enclosing namespace take precedence over the same names
            // imported from the Picture and Remove namespaces.
            var tempPath = "profile";
            var uri = tempPath;


            var request = new HttpRequestMessage(new HttpMethod("POST"), uri);
            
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
            // Validate runs only when OnValidationError is set. A failing body is passed to that
            // callback and is then still serialized and sent, unless the callback throws.
            if (this.proxy.OnValidationError != null && !contentBody.Validate()) {
                this.proxy.OnValidationError(contentBody);
            }
            // JsonMediaTypeFormatter uses Json.NET, so the JsonProperty names, null skipping and
            // extension-data callbacks of PostRequestParameter shape the body.
            request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // The factory runs after content is attached, so it sees the complete request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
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
