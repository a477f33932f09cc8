/*
 * Issues the GET that fetches one file's content from an incoming share and hands back the reply
 * unread. Get checks both path ids, fills them into the route, appends the optional download_token
 * and content_disposition query values, adds caller headers, resolves a cancellation token and
 * sends through the shared ApiClient. The returned GetResponse later uses the status code to
 * decide how to read the body. No Authorization header is set, so the request carries only the
 * query values and the caller's headers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using System.Linq;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content
{
    /// <summary>
    /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/download/content
    /// </summary>
    public class ContentResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/download/content
        /// </summary>
        internal ContentResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

        }

        public string Url
        {
            get { return "shares_in/{in_share_uuid}/files/{file_uuid}/download/content"; }
        }
        
        /// <summary>
        /// Gets the file content of a single file.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetResponse> Get(string inShareUuid, string fileUuid, string downloadToken, System.Nullable<bool> contentDisposition, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,  System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
        {
            var url = "shares_in/{in_share_uuid}/files/{file_uuid}/download/content";
            // A null or whitespace id throws ArgumentException before any request exists, and each
            // check runs before its own Replace.
            if(string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            // The id is inserted without URL-encoding, so a '/' or '?' in it becomes part of the
            // path.
            url = url.Replace("{in_share_uuid}", inShareUuid.ToString());
            if(string.IsNullOrWhiteSpace(fileUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            }
            url = url.Replace("{file_uuid}", fileUuid.ToString());

            String query = string.Empty;
            // A pair is added only when the value is non-null and its string form is not blank,
            // with '&' between pairs. Values are URL-encoded, so token "a b" becomes
            // download_token=a+b.
            query += string.IsNullOrWhiteSpace(downloadToken != null ? ApiClient.GetAsString(downloadToken) : null) ? "" : ((query.Any<char>() ? "&" : "") + "download_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken)));
            query += string.IsNullOrWhiteSpace(contentDisposition != null ? ApiClient.GetAsString(contentDisposition) : null) ? "" : ((query.Any<char>() ? "&" : "") + "content_disposition=" + HttpUtility.UrlEncode(ApiClient.GetAsString(contentDisposition)));
            // The '?' is added only when some pair was kept. For example, token "abc" with no
            // disposition gives .../download/content?download_token=abc.
            url += query.Any<char>() ? "?" + query : "";

            var httpRequestMessageFullPath = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);

            if(additionalHeaders != null)
            {
                foreach(var additionalHeader in additionalHeaders)
                {
                    httpRequestMessageFullPath.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            // The client-wide factory runs only when the caller gave no token, and it receives the
            // finished request.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessageFullPath);
            }
            var httpResponse = cancellationToken != null
                ? await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Nothing is parsed here. With ResponseHeadersRead the content stream stays open for
            // reading from RawContent.
            return new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.Content.GetResponse{ StatusCode = httpResponse.StatusCode, RawContent  = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase};
        }
    }
}
