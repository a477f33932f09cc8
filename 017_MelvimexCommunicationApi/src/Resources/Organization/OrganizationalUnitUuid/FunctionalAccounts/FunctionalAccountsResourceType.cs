/*
 * Fetches the functional accounts of one organizational unit with an authenticated GET and hands
 * back a GetResponse. The shared ApiClient provides the HttpClient, bearer token, default
 * cancellation-token factory and await setting. The unit id is checked and substituted into a
 * relative path. Then the token and caller headers are attached, a cancellation token is chosen,
 * and the request is sent. The reply is wrapped whatever its status.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;

using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.FunctionalAccounts
{
    public class FunctionalAccountsResourceType
    {
        /// <summary>
        /// Shared client set by the internal constructor; each call reads its current token and
        /// settings.
        /// </summary>
        private readonly ApiClient proxy;

        internal FunctionalAccountsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url => "organization/{organizational_unit_uuid}/functional_accounts";

        public virtual async Task<GetResponse> Get(string organizationalUnitUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "organization/{organizational_unit_uuid}/functional_accounts";

            if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }

            // "ou-9" becomes "organization/ou-9/functional_accounts"; the id is not altered before
            // insertion.
            uri = uri.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), uri);


            // An empty or null token stops the call with InvalidOperationException before sending.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }


            HttpResponseMessage responseMessage;

            if (additionalHeaders != null)
            {
                foreach (KeyValuePair<string, string> additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }


            // When the caller gives no token, the optional factory may supply one from the
            // request. Otherwise the send runs without cancellation.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
            }

            if (cancellationToken.HasValue)
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage,  completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            } else
            {
                responseMessage = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Body reading is deferred to GetResponse.Content, which parses only a 200 reply.
            var response = new GetResponse();
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }  
    }
}
