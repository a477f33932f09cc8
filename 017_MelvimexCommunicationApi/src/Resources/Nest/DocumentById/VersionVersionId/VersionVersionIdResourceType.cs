/*
 * Reads or deletes one stored version of a document, addressed by document id and version id,
 * through authenticated requests on the shared client. Both ids are checked and filled into the
 * path in turn, and Get can also attach a download token as a URL-encoded query parameter. Each
 * call then demands an OAuth token and adds the bearer and caller headers. It picks the caller's
 * or the factory's cancellation token, sends, and wraps status, content, headers and reason phrase
 * without checking for success.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.VersionVersionId
{
    using System.Linq;

    public class VersionVersionIdResourceType
    {
        private readonly ApiClient proxy;
        
        internal VersionVersionIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        
        /// <summary>
        /// Template only; neither placeholder is filled here.
        /// </summary>
        public string Url => "nest/{document_id}/version/{version_id}";
        
        
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string documentId, string versionId, string downloadToken, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "nest/{document_id}/version/{version_id}";
            // The document id is checked and inserted before the version id is checked, so a bad
            // document id is reported first.
            if (string.IsNullOrWhiteSpace(documentId?.ToString()))
                throw new System.ArgumentException("Uri parameter documentId cannot be null or empty!");
            llUrl = llUrl.Replace("{document_id}", documentId.ToString());
            if (string.IsNullOrWhiteSpace(versionId?.ToString()))
                throw new System.ArgumentException("Uri parameter versionId cannot be null or empty!");
            // Neither id is URL-encoded: document "7" and version "3" give "nest/7/version/3".
            llUrl = llUrl.Replace("{version_id}", versionId.ToString());
            // The query string is built separately so that "?" is added only when some parameter
            // is present.
            string llRequestUrl = string.Empty;
            // A null or whitespace token adds nothing. Otherwise the value from
            // ApiClient.GetAsString is URL-encoded, so "a b" becomes "download_token=a+b", with no
            // "&" because the string is still empty at this point.
            llRequestUrl += string.IsNullOrWhiteSpace(downloadToken == null ? null : ApiClient.GetAsString(downloadToken)) ? "" : (llRequestUrl.Any() ? "&" : "") + "download_token=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken));
            
            // With that token the path becomes "nest/7/version/3?download_token=a+b"; with no
            // token it carries no "?".
            llUrl += llRequestUrl.Any() ? "?" + llRequestUrl : "";
            var llHttpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), llUrl);
            
            // A missing access token throws even when a download token was given.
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
            
            // The factory runs only when no token was passed, and it sees the finished request
            // including the query string.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
                cancellationToken = proxy.DefaultCancelTokenFactory(llHttpRequest);
            
            System.Net.Http.HttpResponseMessage llResponse;
            if (cancellationToken != null)
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            else
                llResponse = await proxy.Client.SendAsync(llHttpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            // Returned for any status; this GetResponse adds no parsing of its own.
            return new GetResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
        
        /// <summary>
        /// Same id checks and headers as Get, but with no query string and no body.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(string documentId, string versionId, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string llUrl = "nest/{document_id}/version/{version_id}";
            if (string.IsNullOrWhiteSpace(documentId?.ToString()))
                throw new System.ArgumentException("Uri parameter documentId cannot be null or empty!");
            llUrl = llUrl.Replace("{document_id}", documentId.ToString());
            if (string.IsNullOrWhiteSpace(versionId?.ToString()))
                throw new System.ArgumentException("Uri parameter versionId cannot be null or empty!");
            llUrl = llUrl.Replace("{version_id}", versionId.ToString());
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
            // As with Get, a failed delete shows only in StatusCode.
            return new DeleteResponse{ StatusCode = llResponse.StatusCode, RawContent = llResponse.Content, RawHeaders = llResponse.Headers, ReasonPhrase = llResponse.ReasonPhrase };
        }
        
    }
}
