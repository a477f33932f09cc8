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

namespace Melvimex.Communication.Api.Resources.Organization.ExternalServiceKey.GSuiteServiceAccountKey
{
    /// <summary>
    /// Wraps the G Suite service account key endpoint; every call goes through the shared ApiClient
    /// held in proxy, so its token, HttpClient and defaults apply to all requests.
    /// </summary>
    public class GSuiteServiceAccountKeyResourceType
    {
        private readonly ApiClient proxy;

        /// <summary>
        /// Only the library can build this type, so proxy is always the ApiClient that owns it.
        /// </summary>
        internal GSuiteServiceAccountKeyResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Same relative path the methods below use; they do not read it, so a change here has to
        /// be mirrored in each method.
        /// </summary>
        public string Url
        {
            get
            {
                return "organization/external_service_key/g_suite_service_account_key";
            }
        }

        /// <summary>
        /// Gets the G Suite Service Account Key.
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
            var __path = @"organization/external_service_key/g_suite_service_account_key";
            // The path is relative, so the request only resolves if proxy.Client has a base
            // address set.
            var __req = new HttpRequestMessage(new HttpMethod(@"GET"), __path);
            // The token check comes before any network work, so a missing or empty token fails
            // fast with InvalidOperationException and nothing is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                __req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            var __res = default(HttpResponseMessage);

            // Headers are added as given; a key that is already present, such as Authorization,
            // makes Headers.Add throw before the request goes out.
            if (additionalHeaders != null)
            {
                var enumerator = additionalHeaders.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    __req.Headers.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
            }

            // An explicit token, even CancellationToken.None, wins; the factory is only asked when
            // the caller passes none, and it sees the fully built request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory((__req));
            }
                        
            if (cancellationToken != null)
            {
                // Non-success status codes are not thrown here; the caller reads StatusCode from
                // the returned response.
                __res = await proxy.Client.SendAsync(__req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                __res = await proxy.Client.SendAsync(__req, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
                        
            // RawContent is handed over undisposed, so with ResponseHeadersRead the caller still
            // owns and must read or dispose the body stream.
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
        /// Adds the G Suite Service Account Key.
        /// 
        /// </summary>
        /// <param name="cancellationToken">The CancellationToken to cancel the request</param>
        /// <param name="completionOption">If set to ResponseHeadersRead, the request will return when the headers are available, without waiting to load the complete content. You can then manually do so by using the response HttpContent property.</param>
        /// <param name="additionalHeaders">A key-value dictionary that will be added to the headers of the request.</param>
        /// <returns>Returns <see cref="PostResponse"/>.</returns>
        public virtual async Task<PostResponse> Post(
            PostRequestParameter contentBody, 
            CancellationToken? cancellationToken = default(CancellationToken?),
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            Dictionary<string, string> additionalHeaders = null)
        {
            var __path = @"organization/external_service_key/g_suite_service_account_key";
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
            // A failed validation only raises OnValidationError; unless that handler throws, the
            // request is still sent. With no handler, Validate is never run.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);

            // The body is serialized with Newtonsoft.Json through the Web API formatter, so the
            // JsonProperty names on the parameter class decide the wire field names.
            __req.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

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

        /// <summary>
        /// Deletes the G Suite Service Account Key.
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
            var __path = @"organization/external_service_key/g_suite_service_account_key";
            // DELETE carries no body; the key is identified by the organization of the access
            // token alone.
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
