using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.ExternalAccountCredentials
{
    /// <summary>
    /// Wraps the endpoint holding the external account credentials used by provisioning jobs,
    /// through the shared ApiClient.
    /// </summary>
    public class ExternalAccountCredentialsResourceType
    {
        private readonly ApiClient proxy;

        internal ExternalAccountCredentialsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "organization/external_service_key/external_account_credentials";
            }
        }

        /// <summary>
        /// Gets the authentication credentials for the external accounts to be used in provisioning jobs.
        /// 
        /// </summary>
        /// <param name="cancellationToken">The CancellationToken to cancel the request</param>
        /// <param name="completionOption">If set to ResponseHeadersRead, the request will return when the headers are available, without waiting to load the complete content. You can then manually do so by using the response HttpContent property.</param>
        /// <param name="additionalHeaders">A key-value dictionary that will be added to the headers of the request.</param>
        /// <returns>Returns <see cref="GetResponse"/>.</returns>
        public virtual async Task<GetResponse> Get(
            CancellationToken? cancellationToken = default(CancellationToken?),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var __path = @"organization/external_service_key/external_account_credentials";
            var __req = new HttpRequestMessage(new HttpMethod(@"GET"), __path);
            // Missing token throws before the request is built further, so no call is made without
            // Authorization.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                __req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            var __res = default(HttpResponseMessage);

            // Duplicate or restricted header names make Headers.Add throw at this point.
            if (additionalHeaders != null)
            {
                var enumerator = additionalHeaders.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    __req.Headers.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
            }

            // The default token factory is only used when no token at all was passed.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory((__req));
            }
                        
            if (cancellationToken != null)
            {
                __res = await proxy.Client.SendAsync(__req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                __res = await proxy.Client.SendAsync(__req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
                        
            var response = new GetResponse
            {
                StatusCode = __res.StatusCode,
                RawContent = __res.Content,
                RawHeaders = __res.Headers,
                ReasonPhrase = __res.ReasonPhrase
            };
            return response;
        }

        /// <summary>
        /// Sets the authentication credentials for the external accounts used for provisioning jobs.
        /// 
        /// </summary>
        /// <param name="cancellationToken">The CancellationToken to cancel the request</param>
        /// <param name="completionOption">If set to ResponseHeadersRead, the request will return when the headers are available, without waiting to load the complete content. You can then manually do so by using the response HttpContent property.</param>
        /// <param name="additionalHeaders">A key-value dictionary that will be added to the headers of the request.</param>
        /// <returns>Returns <see cref="PatchResponse"/>.</returns>
        public virtual async Task<PatchResponse> Patch(
            PatchRequestParameter contentBody, 
            CancellationToken? cancellationToken = default(CancellationToken?),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var __path = @"organization/external_service_key/external_account_credentials";
            // PATCH updates the stored credentials; the body shape is PatchRequestParameter, with
            // formalName left out when null.
            var __req = new HttpRequestMessage(new HttpMethod(@"PATCH"), __path);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                __req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            var __res = default(HttpResponseMessage);

            if (additionalHeaders != null)
            {
                var enumerator = additionalHeaders.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    __req.Headers.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
            }
            // Validation only notifies through OnValidationError; invalid bodies are still sent
            // unless the handler throws.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);

            // Password travels in the JSON body in clear form within the request; only the
            // transport protects it.
            __req.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new JsonMediaTypeFormatter());

            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory((__req));
            }
                        
            if (cancellationToken != null)
            {
                __res = await proxy.Client.SendAsync(__req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                __res = await proxy.Client.SendAsync(__req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
                        
            // Status and content are passed through unchecked; the typed body is only parsed later
            // on access to Content.
            var response = new PatchResponse
            {
                StatusCode = __res.StatusCode,
                RawContent = __res.Content,
                RawHeaders = __res.Headers,
                ReasonPhrase = __res.ReasonPhrase
            };
            return response;
        }

    }
}
