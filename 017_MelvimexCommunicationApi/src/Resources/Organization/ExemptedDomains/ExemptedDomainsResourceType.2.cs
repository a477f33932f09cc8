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

namespace Melvimex.Communication.Api.Resources.Organization.ExemptedDomains
{
    /// <summary>
    /// Wraps the organization's exempted domains list through the shared ApiClient.
    /// </summary>
    public class ExemptedDomainsResourceType
    {
        private readonly ApiClient proxy;

        internal ExemptedDomainsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "organization/exempted_domains";
            }
        }

        /// <summary>
        /// Retrieves all the exempted domains of an organization.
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
            var __path = @"organization/exempted_domains";
            var __req = new HttpRequestMessage(new HttpMethod(@"GET"), __path);
            // Token check first; an empty token throws and nothing is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                __req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            var __res = default(HttpResponseMessage);

            // Caller headers go after Authorization, so supplying Authorization again throws.
            if (additionalHeaders != null)
            {
                var enumerator = additionalHeaders.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    __req.Headers.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
            }

            // The default factory is used only when no token was passed.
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
        /// Sets the exempted domains of an organization.
        /// 
        /// </summary>
        /// <param name="cancellationToken">The CancellationToken to cancel the request</param>
        /// <param name="completionOption">If set to ResponseHeadersRead, the request will return when the headers are available, without waiting to load the complete content. You can then manually do so by using the response HttpContent property.</param>
        /// <param name="additionalHeaders">A key-value dictionary that will be added to the headers of the request.</param>
        /// <returns>Returns <see cref="PutResponse"/>.</returns>
        public virtual async Task<PutResponse> Put(
            PutRequestParameter contentBody, 
            CancellationToken? cancellationToken = default(CancellationToken?),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var __path = @"organization/exempted_domains";
            // PUT replaces the whole list; domains not in the body are no longer exempted.
            var __req = new HttpRequestMessage(new HttpMethod(@"PUT"), __path);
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
            // Validation only notifies; a null list is still sent unless the handler throws.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);

            // Serialized with Newtonsoft.Json; a null Domains goes out as domains null.
            __req.Content = new ObjectContent(typeof(PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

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
                        
            var response = new PutResponse
            {
                StatusCode = __res.StatusCode,
                RawContent = __res.Content,
                RawHeaders = __res.Headers,
                ReasonPhrase = __res.ReasonPhrase
            };
            return response;
        }

        /// <summary>
        /// Removes all the exempted domains of an organization.
        /// 
        /// </summary>
        /// <param name="cancellationToken">The CancellationToken to cancel the request</param>
        /// <param name="completionOption">If set to ResponseHeadersRead, the request will return when the headers are available, without waiting to load the complete content. You can then manually do so by using the response HttpContent property.</param>
        /// <param name="additionalHeaders">A key-value dictionary that will be added to the headers of the request.</param>
        /// <returns>Returns <see cref="DeleteResponse"/>.</returns>
        public virtual async Task<DeleteResponse> Delete(
            CancellationToken? cancellationToken = default(CancellationToken?),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var __path = @"organization/exempted_domains";
            // Clears every exempted domain at once; there is no per-domain removal here.
            var __req = new HttpRequestMessage(new HttpMethod(@"DELETE"), __path);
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

            // Explicit token wins over the factory.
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
                        
            var response = new DeleteResponse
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
