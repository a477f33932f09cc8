/*
 * Fetches backup-code content from authentication/multifactor/backupcodes/download/content. It
 * passes a download token in the query string and the client's OAuth access token in an
 * Authorization header. The request is built, authorized, and given caller headers plus a
 * cancellation token from the caller or the client's default factory. It is then sent, and the
 * unread reply is wrapped in a GetResponse that parses a 200 body on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor
    .Backupcodes.Download.Content
{
    public class ContentResourceType
    {
        /// <summary>
        /// Shared client providing the access token, HttpClient, ConfigureAwait choice and
        /// cancellation factory.
        /// </summary>
        private readonly ApiClient proxy;

        internal ContentResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Destination Url
        /// </summary>
        public string Url
        {
            get {
                return @"authentication/multifactor/backupcodes/download/content";
            }
        }

        public virtual async Task<GetResponse> Get(
            System.String downloadToken,
            CancellationToken? cancellationToken = null,
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string,string> additionalHeaders = null)
        {
            var path = "authentication/multifactor/backupcodes/download/content";

            var queryArgs = string.Empty;
            // The token is URL-encoded and appended only when it is not null, empty or whitespace.
            // A token "a b" gives "?download_token=a+b", while a blank one sends the bare path.
            queryArgs += string.IsNullOrWhiteSpace(downloadToken == null ? null : ApiClient.GetAsString(downloadToken))? ("") : (queryArgs.Any()? "&" : "") + "download_token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(downloadToken));
            path += queryArgs.Any()? "?" + queryArgs : "";
            var req = new HttpRequestMessage(new HttpMethod("GET"), path);

            // A null or empty access token fails before anything is sent; because the method is
            // async, the exception surfaces when the task is awaited.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
                req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            if(additionalHeaders != null)
            {
                foreach(var header in additionalHeaders)
                {
                    // Added after Authorization, so a caller entry cannot replace it.
                    req.Headers.Add(header.Key, header.Value);
                }
            }

            // The factory is consulted only when the caller passed no token, and it sees the
            // finished request.
            if(!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(req);
            }

            HttpResponseMessage response;
            if(cancellationToken.HasValue)
            {
                response = await proxy.
                    Client.SendAsync(req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.
                    Client.SendAsync(req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            return new GetResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

    }
}
