/*
 * Fetches the file archive of one message in an incoming share, carrying a download token in the
 * query string and no Authorization header. Get checks the share id, writes both path values into
 * the route, appends download_token when it is non-blank, adds caller headers and resolves a
 * cancellation token. It returns the unread reply in the matching GetResponse, which reports a 200
 * as an empty marker and parses 400 bodies.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using System.Linq;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content
{
    /// <summary>
    /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/messages/{message_id}/files/download/content
    /// </summary>
    public class ContentResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/messages/{message_id}/files/download/content
        /// </summary>
        internal ContentResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

        }

        /// <summary>
        /// Returns the unfilled template; Get does not read it.
        /// </summary>
        public string Url
        {
            get { return "shares_in/{in_share_uuid}/messages/{message_id}/files/download/content"; }
        }
        
        /// <summary>
        /// Get file archive via one-time token
        /// </summary>
        public virtual async System.Threading.Tasks.Task<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetResponse> Get(string inShareUuid, long messageId, string downloadToken, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,  System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
        {
            var url = "shares_in/{in_share_uuid}/messages/{message_id}/files/download/content";
            if(string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            // A blank share id throws ArgumentException, and a valid one is inserted without
            // encoding.
            url = url.Replace("{in_share_uuid}", inShareUuid.ToString());
            if(string.IsNullOrWhiteSpace(messageId.ToString())) {
                throw new System.ArgumentException("Uri parameter messageId cannot be null or empty!");
            }
            // messageId is a long, so its decimal text goes in directly. For example, 42 gives
            // shares_in/s1/messages/42/files/download/content.
            url = url.Replace("{message_id}", messageId.ToString());

            String query = string.Empty;
            // download_token is added, URL-encoded, only when it is non-null and not blank. A null
            // or empty token yields a URL with no query at all.
            query += string.IsNullOrWhiteSpace(downloadToken != null ? ApiClient.GetAsString(downloadToken) : null) ? "" : ((query.Any<char>() ? "&" : "") + "download_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken)));
            url += query.Any<char>() ? "?" + query : "";

            var httpRequestMessageFullPath = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);

            // Only caller headers are added, because no Authorization header is set for this call.
            if(additionalHeaders != null)
            {
                foreach(var additionalHeader in additionalHeaders)
                {
                    httpRequestMessageFullPath.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            // Consulted only when the caller passed no token, and it receives the finished
            // request.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessageFullPath);
            }
            // With ResponseHeadersRead the archive stream stays open for reading from RawContent;
            // the default buffers it first.
            var httpResponse = cancellationToken != null
                ? await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption).ConfigureAwait(proxy.ConfigAwait);

            return new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.MessagesMessageId.Files.Download.Content.GetResponse{ StatusCode = httpResponse.StatusCode, RawContent  = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase};
        }
    }
}
