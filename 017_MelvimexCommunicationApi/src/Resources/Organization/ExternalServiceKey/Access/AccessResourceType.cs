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

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.Access
{
    /// <summary>
    /// Wraps the endpoint that reports and grants the external service key access to users.
    /// </summary>
    public class AccessResourceType
    {
        private readonly ApiClient proxy;

        internal AccessResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "organization/external_service_key/access";
            }
        }

        /// <summary>
        /// Gets the number of users that the external service key does not have access to.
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
            var __path = @"organization/external_service_key/access";
            var __req = new HttpRequestMessage(new HttpMethod(@"GET"), __path);
            // No token means an InvalidOperationException before sending.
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

            // Factory runs only when the caller gave no token.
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
        /// Ensures the external service key has access to all users.
        /// 
        /// </summary>
        /// <param name="cancellationToken">The CancellationToken to cancel the request</param>
        /// <param name="completionOption">If set to ResponseHeadersRead, the request will return when the headers are available, without waiting to load the complete content. You can then manually do so by using the response HttpContent property.</param>
        /// <param name="additionalHeaders">A key-value dictionary that will be added to the headers of the request.</param>
        /// <returns>Returns <see cref="PostResponse"/>.</returns>
        public virtual async Task<PostResponse> Post(
            CancellationToken? cancellationToken = default(CancellationToken?),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var __path = @"organization/external_service_key/access";
            // POST with no body; it asks the service to grant access to all users rather than
            // sending a list.
            var __req = new HttpRequestMessage(new HttpMethod(@"POST"), __path);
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

            // A caller token, even None, overrides the default factory.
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
                        
            var response = new PostResponse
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
