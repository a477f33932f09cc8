/*
 * Streams a raw binary body to contacts/personal/upload as application/octet-stream and returns
 * the reply wrapped in a PostResponse, which parses the inserted and updated counts on a 200. It
 * shares the ApiClient's token, HttpClient, cancellation factory and await setting with the other
 * contact resources, and runs no validation callback.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Contacts.Personal.Upload {
    public class UploadResourceType {
        private readonly ApiClient proxy;
        internal UploadResourceType(ApiClient proxy) {
            this.proxy = proxy;
        }
        public string Url { get { return "contacts/personal/upload"; } }        
        
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
            
            string processedUrl = "contacts/personal/upload" ;
           
            var request = new HttpRequestMessage(new HttpMethod("POST"), processedUrl);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            else throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");            
            if (additionalHeaders != null) {
                foreach (KeyValuePair<string, string> header in additionalHeaders) {
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            // The stream is not read here but while SendAsync runs, so it must stay open and
            // positioned at the start of the data until the returned task completes.
            request.Content = new StreamContent(contentBody.DataStream);
            // The caller's length goes into Content-Length and has to match the bytes the stream
            // yields.
            request.Content.Headers.ContentLength = contentBody.ContentLength;
            // The media type is fixed, so the caller cannot choose another through contentBody.
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");

            // This runs with the stream already attached, so the factory sees the full request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(request);
            HttpResponseMessage response;
            if (cancellationToken.HasValue) response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
            
            return  new PostResponse { 
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
