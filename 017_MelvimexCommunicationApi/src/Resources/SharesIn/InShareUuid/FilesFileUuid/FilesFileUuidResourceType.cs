/*
 * Fetches metadata for one file in an incoming share and exposes the download and opened-by
 * sub-resources under the same route. The constructor hands one ApiClient to both children, so the
 * access token, HTTP client and cancellation defaults are shared across the tree. Get checks both
 * path ids and builds the relative GET. It requires an OAuth access token before sending, then
 * adds the bearer header, caller headers and a cancellation token. It returns the unread reply
 * wrapped in GetResponse, whose Content parses the JSON on demand.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid
{
    /// <summary>
    /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}
    /// </summary>
    public class FilesFileUuidResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/download
        /// </summary>
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.DownloadResourceType Download { get;private set; }
        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/opened_by
        /// </summary>
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.OpenedByResourceType OpenedBy { get;private set; }
        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}
        /// </summary>
        internal FilesFileUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            this.Download = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.Download.DownloadResourceType(proxy);
            this.OpenedBy = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.OpenedByResourceType(proxy);
        }

        /// <summary>
        /// Returns the template with its placeholders unfilled. Get uses its own copy of the
        /// literal, so changing this property does not change the request.
        /// </summary>
        public string Url
        {
            get { return "shares_in/{in_share_uuid}/files/{file_uuid}"; }
        }
        
        /// <summary>
        /// Returns metadata related to a file from a file/share.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.GetResponse> Get(string inShareUuid, string fileUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,  System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
        {
            var url = "shares_in/{in_share_uuid}/files/{file_uuid}";
            // A null, empty or whitespace id throws ArgumentException before any request is built;
            // for example, fileUuid " " is rejected.
            if(string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            // Ids are inserted as-is, without URL-encoding.
            url = url.Replace("{in_share_uuid}", inShareUuid.ToString());
            if(string.IsNullOrWhiteSpace(fileUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            }
            url = url.Replace("{file_uuid}", fileUuid.ToString());

            var httpRequestMessageFullPath = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);

            // Checked after the message is built but before anything is sent, so a missing token
            // fails with InvalidOperationException and causes no network traffic.
            if(string.IsNullOrEmpty(proxy.OAuthAccessToken)) throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            // Authorization is a single-value header, so passing it again in additionalHeaders
            // makes Add throw rather than replace this value.
            httpRequestMessageFullPath.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            if(additionalHeaders != null)
            {
                foreach(var additionalHeader in additionalHeaders)
                {
                    httpRequestMessageFullPath.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            // The client-wide factory is used only when the caller passed no token.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessageFullPath);
            }
            // Without any token the send cannot be cancelled. ConfigAwait decides whether the
            // await resumes on the captured context.
            var httpResponse = cancellationToken != null
                ? await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption).ConfigureAwait(proxy.ConfigAwait);

            return new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.GetResponse{ StatusCode = httpResponse.StatusCode, RawContent  = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase};
        }
    }
}
