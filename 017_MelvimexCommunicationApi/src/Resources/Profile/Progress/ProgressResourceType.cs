/*
 * Issues the authenticated GET for the current user's profile progress and returns the raw reply
 * wrapped in GetResponse, whose ContentOK parses an OK body. The request uses the shared
 * ApiClient's token, HttpClient and defaults at call time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


namespace Melvimex.Communication.Api.Resources.Profile.Progress
{
    public class ProgressResourceType
    {
        readonly private ApiClient proxy;

        /// <summary>
        /// Internal, so instances are made inside the library, such as by ProfileResourceType,
        /// which passes its client.
        /// </summary>
        internal ProgressResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// The base url of the operation
        /// </summary>
        public string Url
        {
            get { return "profile/progress"; }
        }
        
        /// <summary>
        /// WebappprofilegetProgressGet
        /// </summary>
        /// <remarks>
        /// Get profile progress
        /// </remarks>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <param name="additionalHeaders"></param>
        /// <returns></returns>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            // Relative path, resolved against the HttpClient's BaseAddress when sent.
            var tempPath = "profile/progress";
            var uri = tempPath;


            var request = new HttpRequestMessage(new HttpMethod("GET"), uri);
            
            // Throws InvalidOperationException before sending when the token is null or empty.
            if (!String.IsNullOrEmpty(this.proxy.OAuthAccessToken)) 
            {
              request.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            } 
            else 
            {
              throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // These go on the request headers, which reject content header names.
            if (additionalHeaders != null) {
                foreach (var header in additionalHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            // A caller token takes priority; the factory is consulted only when none is given and
            // the factory is set.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(request);
            }
            // Non-success statuses do not throw; check StatusCode or ContentOK, which is null
            // unless the status is OK.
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
    }
}
