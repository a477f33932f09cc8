/*
 * Client-side wrapper for the subscription endpoints. SubscriptionResourceType holds the shared
 * ApiClient and exposes Update and Link child resources built from it. Every call here is
 * OAuth-secured: each method throws before sending when proxy.OAuthAccessToken is empty. Otherwise
 * it adds a Bearer header, then any extra headers and a cancellation token, sends through
 * proxy.Client and wraps the raw reply. The GET replies for "subscription" and "subscription/link"
 * carry a typed Content that deserializes the body only for a 200 OK. The PUT to
 * "subscription/update" returns a PutResponse that exposes only the raw content.
 */
using System.Collections.Generic;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api;

namespace Melvimex.Communication.Api.Resources.Subscription
{
    /// <summary>
    /// Body of a 200 OK reply from GET "subscription". MaxAccounts and Plan are nullable and are
    /// skipped when null on serialization, while Features is always written.
    /// </summary>
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {

        /// <summary>
        /// The validators are static and shared by every instance, so changing one changes
        /// validation for all of them.
        /// </summary>
        public static ValidatorNumber MaxAccounts_Validator = new ValidatorNumber(null, null, false, null, false, false);
        
        [JsonPropertyAttribute("maxAccounts", NullValueHandling = NullValueHandling.Ignore)]
        public System.Nullable<long> MaxAccounts { get; set; }
        
        public static ValidatorArray Features_Validator = new ValidatorArray(null, null, false, false);
        
        [JsonPropertyAttribute("features")]
        public System.Collections.Generic.ICollection<ESubscriptionFeature> Features { get; set; }
        
        public static ValidatorBase Plan_Validator = new ValidatorBase(true);
        
        [JsonPropertyAttribute("plan", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverterAttribute(typeof(TolerantStringEnumConverter))]
        public ESubscriptionPlanType? Plan { get; set; }
        
        /// <summary>
        /// Returns the Features check only. The MaxAccounts and Plan validators are not consulted
        /// here, so the result does not depend on those two fields.
        /// </summary>
        public bool Validate()
        {
            return Features_Validator.Validate(Features);
        }
    }
    
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        
        /// <summary>
        /// Lazy parse. A 200 OK body is deserialized into GetOKContent on the first read and
        /// cached. Any other status returns null, and because null is not cached, each later read
        /// checks the status again.
        /// </summary>
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if ((_typedContent != null))
                {
                    return _typedContent;
                }
                System.Net.HttpStatusCode status = StatusCode;
                if ((status == System.Net.HttpStatusCode.OK))
                {
                    // This blocks the calling thread until the body is read and parsed, which can
                    // mean network I/O when the request used ResponseHeadersRead.
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                }
                return _typedContent;
            }
        }
        
        /// <summary>
        /// Returns null when the status was not OK.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return (Content as GetOKContent);
            }
        }
    }

    namespace Update
    {
        
        /// <summary>
        /// Has no typed Content, so callers read the status, headers or RawContent directly.
        /// </summary>
        public class PutResponse : Melvimex.Communication.Api.Base.Response
        {
        }
        
        public class UpdateResourceType
        {
            
            private readonly ApiClient proxy;
            
            internal UpdateResourceType(ApiClient proxy)
            {
                this.proxy = proxy;
            }
        
            /// <summary>Gets the URL of this endpoint</summary>
            public string Url
            {
                get
                {
                    // Reports the template only. Put builds its path from its own copy of the same
                    // literal, so the two must be changed together.
                    return "subscription/update";
                }
            }
        
            /// <summary>
            /// The token check runs before any header or network work, so a missing token fails
            /// fast with InvalidOperationException and nothing is sent. No body is attached, so the
            /// PUT goes out without content.
            /// </summary>
            public virtual async System.Threading.Tasks.Task<PutResponse> Put(System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
            {
                string uriPath = "subscription/update";
                System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), uriPath);
                // IsNullOrEmpty lets a whitespace-only token through, and the header is then sent
                // as "Bearer" followed by that whitespace.
                if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                {
                    requestMsg.Headers.Add("Authorization", ("Bearer " + proxy.OAuthAccessToken));
                }
                else
                {
                    throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToke" +
                            "n before calling this method)");
                }
                if ((additionalHeaders != null))
                {
                    foreach (KeyValuePair<string, string> header in additionalHeaders)
                    {
                        // Extra headers are added after Authorization. Supplying another
                        // Authorization entry adds a second value instead of replacing the first.
                        requestMsg.Headers.Add(header.Key, header.Value);
                    }
                }
                // A caller-supplied token always wins. Otherwise the factory, if set, is given the
                // built request so it can choose a token per call. With neither, SendAsync runs
                // without a token.
                if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(requestMsg);
                HttpResponseMessage response;
                if ((cancellationToken.HasValue))
                {
                    response = await proxy.Client.SendAsync(requestMsg, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
                }
                else
                {
                    response = await proxy.Client.SendAsync(requestMsg, completionOption).ConfigureAwait(proxy.ConfigAwait);
                }
                // Status, headers and reason phrase are copied as-is, and the content object is
                // passed through unread.
                return new PutResponse() {
                    StatusCode = response.StatusCode, 
                    RawContent = response.Content, 
                    RawHeaders = response.Headers, 
                    ReasonPhrase = response.ReasonPhrase
                };
            }
        }
    }
    
    namespace Link
    {
        
        /// <summary>
        /// Body of a 200 OK reply from GET "subscription/link", with its single string field mapped
        /// from the JSON name "link".
        /// </summary>
        public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
        {
            
            public static ValidatorString Link_Validator = new ValidatorString(null, null, null, true);
            
            [JsonPropertyAttribute("link")]
            public string Link { get; set; }
            
            /// <summary>
            /// Applies the single static validator to Link and returns its result.
            /// </summary>
            public bool Validate()
            {
                return Link_Validator.Validate(this.Link);
            }
        }
        
        public class GetResponse : Melvimex.Communication.Api.Base.Response
        {
            private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
            
            /// <summary>
            /// Same lazy pattern as the top-level GetResponse, but the body is parsed into this
            /// namespace's GetOKContent. Non-OK statuses return null and are not cached.
            /// </summary>
            public override Melvimex.Communication.Api.Base.ResponseContent Content
            {
                get
                {
                    if ((_typedContent != null))
                    {
                        return _typedContent;
                    }
                    System.Net.HttpStatusCode status = StatusCode;
                    if ((status == System.Net.HttpStatusCode.OK))
                    {
                        // This runs the async read synchronously and can block the caller while
                        // the body is downloaded and parsed.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    return _typedContent;
                }
            }
            
            public virtual GetOKContent ContentOK
            {
                get
                {
                    return (Content as GetOKContent);
                }
            }
        }
        
        public class LinkResourceType
        {
            
            private readonly ApiClient proxy;
            
            internal LinkResourceType(ApiClient proxy)
            {
                this.proxy = proxy;
            }
        
            /// <summary>Gets the URL of this endpoint</summary>
            public string Url
            {
                get
                {
                    return "subscription/link";
                }
            }
        
            /// <summary>
            /// Requires an OAuth token just like Put, and throws InvalidOperationException before
            /// sending when proxy.OAuthAccessToken is null or empty. The returned GetResponse
            /// defers parsing until Content or ContentOK is read.
            /// </summary>
            public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
            {
                string uriPath = "subscription/link";
                System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), uriPath);
                if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
                {
                    requestMsg.Headers.Add("Authorization", ("Bearer " + proxy.OAuthAccessToken));
                }
                else
                {
                    throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToke" +
                            "n before calling this method)");
                }
                if ((additionalHeaders != null))
                {
                    foreach (KeyValuePair<string, string> header in additionalHeaders)
                    {
                        requestMsg.Headers.Add(header.Key, header.Value);
                    }
                }
                // Any token from DefaultCancelTokenFactory is taken after all headers are set, so
                // the factory sees the complete request.
                if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(requestMsg);
                HttpResponseMessage response;
                if ((cancellationToken.HasValue))
                {
                    response = await proxy.Client.SendAsync(requestMsg, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
                }
                else
                {
                    response = await proxy.Client.SendAsync(requestMsg, completionOption).ConfigureAwait(proxy.ConfigAwait);
                }
                return new GetResponse() {
                    StatusCode = response.StatusCode, 
                    RawContent = response.Content, 
                    RawHeaders = response.Headers, 
                    ReasonPhrase = response.ReasonPhrase
                };
            }
        }
    }

    /// <summary>
    /// Root of the subscription resources. Its constructor passes its own ApiClient to Update and
    /// Link, so all three send through the same client and token.
    /// </summary>
    public class SubscriptionResourceType
    {
        public Update.UpdateResourceType Update { get; }

        public Link.LinkResourceType Link { get; }
        
        private readonly ApiClient proxy;
        
        internal SubscriptionResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Update = new Update.UpdateResourceType(proxy);
            this.Link = new Link.LinkResourceType(proxy);
        }

        /// <summary>Gets the URL of this endpoint</summary>
        public string Url
        {
            get
            {
                return "subscription";
            }
        }

        /// <summary>
        /// GET "subscription" with no query. The Bearer header comes from proxy.OAuthAccessToken,
        /// so the token must be set on the ApiClient before this call, or an
        /// InvalidOperationException is thrown and nothing is sent.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string uriPath = "subscription";
            System.Net.Http.HttpRequestMessage requestMsg = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), uriPath);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMsg.Headers.Add("Authorization", ("Bearer " + proxy.OAuthAccessToken));
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToke" +
                        "n before calling this method)");
            }
            if ((additionalHeaders != null))
            {
                foreach (KeyValuePair<string, string> header in additionalHeaders)
                {
                    requestMsg.Headers.Add(header.Key, header.Value);
                }
            }
            // The factory is consulted only when the caller passed no token, and it receives the
            // fully built request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(requestMsg);
            HttpResponseMessage response;
            if ((cancellationToken.HasValue))
            {
                response = await proxy.Client.SendAsync(requestMsg, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMsg, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Wraps the reply for every HTTP status, because failures are reported through
            // StatusCode rather than by an exception from this method.
            return new GetResponse() {
                StatusCode = response.StatusCode, 
                RawContent = response.Content, 
                RawHeaders = response.Headers, 
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
