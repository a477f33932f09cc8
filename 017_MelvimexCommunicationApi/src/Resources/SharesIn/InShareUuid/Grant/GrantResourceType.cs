/*
 * Requests an access grant for an incoming share. Get takes only the share id as a path value and
 * requires an OAuth access token. It sends the bearer header, an optional verification-token
 * header and any caller headers. The unread reply comes back in the grant GetResponse, which
 * parses a 200 body into the token and access rights.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Web;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant
{
    /// <summary>
    /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/grant
    /// </summary>
    public class GrantResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Resource Type for Melvimex API URL /shares_in/{in_share_uuid}/grant
        /// </summary>
        internal GrantResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

        }

        public string Url
        {
            get { return "shares_in/{in_share_uuid}/grant"; }
        }
        
        /// <summary>
        /// rememberedVerificationResponseTokenForAccessRights is sent as a request header, not a
        /// query value; pass null to omit it.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant.GetResponse> Get(string inShareUuid, string rememberedVerificationResponseTokenForAccessRights, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,  System.Collections.Generic.Dictionary<string,string> additionalHeaders = null)
        {
            var url = "shares_in/{in_share_uuid}/grant";
            // A null or whitespace share id throws ArgumentException before the request is built.
            if(string.IsNullOrWhiteSpace(inShareUuid?.ToString())) {
                throw new System.ArgumentException("Uri parameter inShareUuid cannot be null or empty!");
            }
            url = url.Replace("{in_share_uuid}", inShareUuid.ToString());

            var httpRequestMessageFullPath = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);

            // Checked before any header is added or anything is sent; a null or empty token throws
            // InvalidOperationException.
            if(string.IsNullOrEmpty(proxy.OAuthAccessToken)) throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");

            httpRequestMessageFullPath.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            // Only null skips this header; an empty string is still passed to Add.
            if(rememberedVerificationResponseTokenForAccessRights != null) {
                httpRequestMessageFullPath.Headers.Add("Melvimex-Rvr-Token", rememberedVerificationResponseTokenForAccessRights);
            }
            // Caller headers are appended after the fixed ones and cannot replace them.
            if(additionalHeaders != null)
            {
                foreach(var additionalHeader in additionalHeaders)
                {
                    httpRequestMessageFullPath.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }

            // The client-wide factory supplies a token only when the caller gave none.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessageFullPath);
            }
            var httpResponse = cancellationToken != null
                ? await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait)
                : await proxy.Client.SendAsync(httpRequestMessageFullPath, completionOption).ConfigureAwait(proxy.ConfigAwait);

            // The body is left unread here.
            return new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Grant.GetResponse{ StatusCode = httpResponse.StatusCode, RawContent  = httpResponse.Content, RawHeaders = httpResponse.Headers, ReasonPhrase = httpResponse.ReasonPhrase};
        }
    }
}
