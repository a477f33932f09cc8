/*
 * Posts a footer body to an organizational unit's footer preview endpoint and returns the raw
 * reply as a PostResponse. It shares the ApiClient of the footers resource that creates it. The
 * steps run in a fixed order: check the id, fill the path, add the bearer token and extra headers,
 * optionally validate, serialize the body as JSON, choose a cancellation token, then send.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;

using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.EmailFooters.Preview
{
    public class PreviewResourceType
    {
        /// <summary>
        /// Same ApiClient as the parent footers resource, read afresh on every call.
        /// </summary>
        private readonly ApiClient proxy;

        internal PreviewResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url => "organization/{organizational_unit_uuid}/email_footers/preview";


        public virtual async Task<PostResponse> Post(string organizationalUnitUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            string uri = "organization/{organizational_unit_uuid}/email_footers/preview";

            if(string.IsNullOrWhiteSpace(organizationalUnitUuid?.ToString()))
            {
                throw new ArgumentException("Uri parameter organizationalUnitUuid cannot be null or empty!");
            }

            // For example, "ou-7" yields "organization/ou-7/email_footers/preview", resolved
            // against the HttpClient's BaseAddress.
            uri = uri.Replace("{organizational_unit_uuid}", organizationalUnitUuid.ToString());
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), uri);


            // The token check comes first, so a missing token throws InvalidOperationException
            // before any network activity.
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


            // The handler is only notified. Once it returns, the body is sent anyway, and a null
            // contentBody throws here when a handler exists.
            if (proxy.OnValidationError != null && ! contentBody.Validate())
            {
                proxy.OnValidationError.Invoke(contentBody);
            }
            // Json.NET, via JsonMediaTypeFormatter, writes the JsonProperty names "content" and
            // "language".
            requestMessage.Content = new ObjectContent( typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter() );

            // Placed after the body is attached, so a factory choosing a timeout per request sees
            // the full message.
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

            // No status check: a 4xx or 5xx reply comes back here with its StatusCode and
            // ReasonPhrase.
            var response = new PostResponse();
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            return response;
        }
    }
}
