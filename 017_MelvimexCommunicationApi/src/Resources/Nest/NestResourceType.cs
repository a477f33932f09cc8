/*
 * Root of the nest resources: posts a new document as a raw byte stream and exposes the
 * per-document resource built on the same client. Post needs no path parameter. Like the other
 * calls, it demands an OAuth token, adds the bearer and caller headers, picks a cancellation token
 * and wraps the reply without checking its status.
 */
namespace Melvimex.Communication.Api.Resources.Nest
{
    public class NestResourceType
    {
        private readonly ApiClient proxy;
        /// <summary>
        /// Created once in the constructor with the same client, so settings on the client reach
        /// every nested call.
        /// </summary>
        public Melvimex.Communication.Api.Resources.Nest.DocumentById.DocumentByIdResourceType DocumentById { get; private set; }
        
        internal NestResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.DocumentById = new Melvimex.Communication.Api.Resources.Nest.DocumentById.DocumentByIdResourceType(proxy);
        }
        
        /// <summary>
        /// Base path, used unchanged by Post.
        /// </summary>
        public string Url => "nest";
        
        
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "nest";
            var llHttpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), llUrl);
            
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                llHttpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            if (additionalHeaders != null)
            {
                foreach (var llHeader in additionalHeaders)
                    llHttpRequest.Headers.Add(llHeader.Key, llHeader.Value);
            }
            
            // contentBody must not be null; its stream is sent under a fixed octet-stream type,
            // and a null ContentLength leaves the length header unset.
            llHttpRequest.Content = new System.Net.Http.StreamContent(contentBody.DataStream);
            llHttpRequest.Content.Headers.ContentLength = contentBody.ContentLength;
            llHttpRequest.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            // The factory sees the request with its body already attached.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(llHttpRequest);
            
            System.Net.Http.HttpResponseMessage llResponse;
            if (cancellationToken != null)
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // PostResponse parses the body only for 201 Created; other statuses return normally
            // with no typed content.
            return new PostResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
    }
}
