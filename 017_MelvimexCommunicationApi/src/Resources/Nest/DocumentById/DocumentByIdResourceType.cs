/*
 * Sends authenticated PUT and DELETE requests for one document addressed by its id, and exposes
 * the version and metadata sub-resources built on the same client. Each method fills the id into a
 * relative path template and refuses to run without an OAuth access token. It then adds a bearer
 * Authorization header and any caller headers, and picks a cancellation token: the caller's, or
 * one made by the client's default factory for this request. The HTTP status is not checked; the
 * reply is wrapped with its status, raw content, headers and reason phrase.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById
{
    public class DocumentByIdResourceType
    {
        /// <summary>
        /// Shared client whose token, HttpClient, cancel-token factory and await setting are read
        /// at call time, so later changes on it affect later calls here and in both child
        /// resources.
        /// </summary>
        private readonly ApiClient proxy;
        public Melvimex.Communication.Api.Resources.Nest.DocumentById.VersionVersionId.VersionVersionIdResourceType VersionVersionId { get; private set; }
        public Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataResourceType Metadata { get; private set; }
        
        internal DocumentByIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.VersionVersionId = new Melvimex.Communication.Api.Resources.Nest.DocumentById.VersionVersionId.VersionVersionIdResourceType(proxy);
            this.Metadata = new Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataResourceType(proxy);
        }
        
        /// <summary>
        /// Template only; the placeholder is never filled here, and each method builds its own copy
        /// of the path.
        /// </summary>
        public string Url => "nest/{document_id}";
        
        
        public virtual async System.Threading.Tasks.Task<PutResponse> Put(string documentId, PutRequestParameter contentBody, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "nest/{document_id}";
            // A null, empty or whitespace-only id throws ArgumentException before any request is
            // built.
            if (string.IsNullOrWhiteSpace(documentId?.ToString()))
                throw new System.ArgumentException("Uri parameter documentId cannot be null or empty!");
            // The id is inserted as given, without URL encoding, so "42" yields "nest/42".
            llUrl = llUrl.Replace("{document_id}", documentId.ToString());
            var llHttpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), llUrl);
            
            // A null or empty token throws InvalidOperationException, so no request leaves here
            // without a bearer header.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                llHttpRequest.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            
            // Caller headers go into the request header collection, which throws for content
            // headers such as Content-Type.
            if (additionalHeaders != null)
            {
                foreach (var llHeader in additionalHeaders)
                    llHttpRequest.Headers.Add(llHeader.Key, llHeader.Value);
            }
            
            // The body's stream is sent under a fixed octet-stream type; a null ContentLength
            // leaves the length header unset.
            llHttpRequest.Content = new System.Net.Http.StreamContent(contentBody.DataStream);
            llHttpRequest.Content.Headers.ContentLength = contentBody.ContentLength;
            llHttpRequest.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            // The factory runs only when the caller passed no token, and after headers and body
            // are attached, so it sees the finished request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(llHttpRequest);
            
            System.Net.Http.HttpResponseMessage llResponse;
            // With no token at all the send cannot be cancelled; ConfigAwait decides whether the
            // continuation resumes on the captured context.
            if (cancellationToken != null)
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // Statuses such as 404 still return normally; PutResponse parses the body only for 200
            // OK.
            return new PutResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
        
        /// <summary>
        /// Same steps as Put, but with no body and a result type that adds no parsing.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(string documentId, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "nest/{document_id}";
            if (string.IsNullOrWhiteSpace(documentId?.ToString()))
                throw new System.ArgumentException("Uri parameter documentId cannot be null or empty!");
            llUrl = llUrl.Replace("{document_id}", documentId.ToString());
            var llHttpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), llUrl);
            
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
            
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(llHttpRequest);
            
            System.Net.Http.HttpResponseMessage llResponse;
            if (cancellationToken != null)
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            return new DeleteResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
    }
}
