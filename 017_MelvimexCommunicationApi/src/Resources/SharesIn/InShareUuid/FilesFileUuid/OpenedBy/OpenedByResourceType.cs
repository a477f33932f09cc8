/*
 * Requests the list of participants who have opened one file in an incoming share. Get rejects
 * blank path ids, fills them into the route and refuses to proceed without an OAuth access token.
 * It then attaches the bearer and caller headers and resolves a cancellation token. The unread
 * reply comes back in the opened-by GetResponse, which parses the body only when Content is read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy
{
    /// <summary>
    /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/opened_by
    /// </summary>
    public class OpenedByResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/files/{file_uuid}/opened_by
        /// </summary>
        internal OpenedByResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

        }

        public string Url
        {
            // Placeholders stay unfilled here; Get builds the URL from its own literal, not from
            // this property.
            get { return "shares_in/{in_share_uuid}/files/{file_uuid}/opened_by"; }
        }
        
        /// <summary>
        /// Returns a list of participants that have opened this file.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.GetResponse> Get(string inShareUuid, string fileUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,  System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
        {
            var url = "shares_in/{in_share_uuid}/files/{file_uuid}/opened_by";
            // A null or whitespace id throws ArgumentException before the request exists.
            if(string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            url = url.Replace("{in_share_uuid}", inShareUuid.ToString());
            if(string.IsNullOrWhiteSpace(fileUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter fileUuid cannot be null or empty!");
            }
            // Ids replace their placeholders without encoding. For example, share "s1" and file
            // "f2" give shares_in/s1/files/f2/opened_by.
            url = url.Replace("{file_uuid}", fileUuid.ToString());

            var httpRequestMessageFullPath = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);

            // Throws InvalidOperationException when the token is null or empty. This happens after
            // the message is built but before it is sent.
            if(string.IsNullOrEmpty(proxy.OAuthAccessToken)) throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            httpRequestMessageFullPath.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            if(additionalHeaders != null)
            {
                foreach(var additionalHeader in additionalHeaders)
                {
                    // Caller headers are added after Authorization, and a second Authorization
                    // value makes Add throw instead of replacing the first.
                    httpRequestMessageFullPath.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory receives the built request and is consulted only when the caller
                // passed no token.
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessageFullPath);
            }
            var httpResponse = cancellationToken != null
                ? await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // Status, reason, headers and the unread content are copied over; GetResponse.Content
            // parses the body later.
            return new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.FilesFileUuid.OpenedBy.GetResponse{ StatusCode = httpResponse.StatusCode, RawContent  = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase};
        }
    }
}
