/*
 * Reads the metadata of one document with an authenticated GET and exposes the per-field metadata
 * sub-resource built on the same client. Get fills the id into the path, demands an OAuth token,
 * adds the bearer and caller headers, chooses a cancellation token, sends, and wraps the reply
 * without checking its status.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata
{
    public class MetadataResourceType
    {
        /// <summary>
        /// Shared with the parent resource, so token and settings set on the client apply here too.
        /// </summary>
        private readonly ApiClient proxy;
        public Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName.MetadataFieldNameResourceType MetadataFieldName { get; private set; }
        
        internal MetadataResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.MetadataFieldName = new Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName.MetadataFieldNameResourceType(proxy);
        }
        
        /// <summary>
        /// Template only; Get fills its own copy.
        /// </summary>
        public string Url => "nest/{document_id}/metadata";
        
        
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string documentId, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "nest/{document_id}/metadata";
            // A null or whitespace-only id throws ArgumentException; "42" becomes
            // "nest/42/metadata", with no URL encoding.
            if (string.IsNullOrWhiteSpace(documentId?.ToString()))
                throw new System.ArgumentException("Uri parameter documentId cannot be null or empty!");
            llUrl = llUrl.Replace("{document_id}", documentId.ToString());
            var llHttpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), llUrl);
            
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
            
            // The factory is consulted only when no token was passed, after all headers are set.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(llHttpRequest);
            
            System.Net.Http.HttpResponseMessage llResponse;
            if (cancellationToken != null)
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // The returned GetResponse adds no parsing of its own, so callers read RawContent or
            // the status themselves.
            return new GetResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
    }
}
