/*
 * Maps the "accounts" route onto HTTP calls through one shared ApiClient, and exposes child route
 * objects that the constructor builds from that same client. Get and Post follow one path. Each
 * builds a request on a relative path, attaches a bearer token from the client and copies caller
 * headers. Post also attaches a JSON body. Each then picks a cancellation token, sends through the
 * client's HttpClient, and copies status, body, headers and reason into a response object. The
 * client's OAuthAccessToken must be set before either call, and the response object's Content
 * property parses the body later.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Accounts
{
    using Melvimex.Communication.Api.Base;

    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591
    public class AccountsResourceType
    {
    
        /// <summary>
        /// Every call reads the token, HttpClient, defaults and callbacks from this client, so
        /// changes made to the client affect later calls, including those of the children built
        /// below.
        /// </summary>
        private readonly ApiClient proxy;
    
        public Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AccountByUuidResourceType AccountByUuid { get; private set; }
        public Melvimex.Communication.Api.Resources.Accounts.Invites.InvitesResourceType Invites { get; private set; }
        public Melvimex.Communication.Api.Resources.Accounts.Functional.FunctionalResourceType Functional { get; private set; }
        public Melvimex.Communication.Api.Resources.Accounts.Rekey.RekeyResourceType Rekey { get; private set; }
    
        internal AccountsResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
                        this.AccountByUuid = new Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AccountByUuidResourceType(proxy);
            this.Invites = new Melvimex.Communication.Api.Resources.Accounts.Invites.InvitesResourceType(proxy);
            this.Functional = new Melvimex.Communication.Api.Resources.Accounts.Functional.FunctionalResourceType(proxy);
            this.Rekey = new Melvimex.Communication.Api.Resources.Accounts.Rekey.RekeyResourceType(proxy);
        }

    
        /// <summary>
        /// Route text for this resource; the methods below repeat the literal instead of reading
        /// this property, so changing one leaves the other as it was.
        /// </summary>
        public string Url
        {
            get
            {
                return "accounts";
            }
        }
         
    
        /// <summary>
        /// Lists the accounts matching the filters.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {        
            // Relative path, so the send only works when the shared HttpClient has a base address
            // to resolve it against.
            var url = "accounts";
            
            var httpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // A null token and an empty token are treated alike: both throw
            // InvalidOperationException here, before headers are copied or anything is sent.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken); 
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            System.Net.Http.HttpResponseMessage httpResponse;
            
            if (additionalHeaders != null)
            {
                // Caller headers are added after Authorization, so an entry with that name meets
                // the value already set rather than replacing it; content header names such as
                // Content-Type make request-header Add throw.
                foreach (var headerKvp in additionalHeaders)
                {
                    httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
                }
            }
            // An explicit token always wins; DefaultCancelTokenFactory is asked only when none is
            // passed, and it sees the fully built request. If it returns null, the send below runs
            // without a token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest); }    
            if (cancellationToken.HasValue)
            {
                // ConfigAwait decides whether the rest of the method resumes on the captured
                // context; network failures and cancellation surface as exceptions from SendAsync,
                // while HTTP error statuses do not.
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            // Every status, success or not, comes back here as data, and callers check StatusCode
            // or the typed Content.
            return new GetResponse
            {
                StatusCode = httpResponse.StatusCode,
                RawContent = httpResponse.Content,
                RawHeaders = httpResponse.Headers,
                ReasonPhrase = httpResponse.ReasonPhrase
            };
        }
        
    
        /// <summary>
        /// Create an account with limited feature access. All created accounts are non SBA
        /// </summary>
        /// <param name="contentBody">Admin representation of the account to create.</param>
        /// <returns>
        /// OK
        /// </returns>
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            var url = "accounts";
            
            var httpRequest = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequest.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken); 
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
    
            System.Net.Http.HttpResponseMessage httpResponse;
            
            if (additionalHeaders != null)
            {
                foreach (var headerKvp in additionalHeaders)
                {
                    httpRequest.Headers.Add(headerKvp.Key, headerKvp.Value);
                }
            }
            // Validation runs only when an OnValidationError handler is set, and a failing body is
            // reported but still sent unless the handler throws; with the handler set, a null
            // contentBody throws NullReferenceException here.
            if (proxy.OnValidationError != null && !contentBody.Validate()) { proxy.OnValidationError(contentBody); }
            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names on
            // PostRequestParameter decide the JSON keys and a null Password is left out.
            httpRequest.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter),contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
    
    
            // Runs after the body is attached, so the factory sees the request together with its
            // content.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) { cancellationToken = proxy.DefaultCancelTokenFactory(httpRequest); }    
            if (cancellationToken.HasValue)
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                httpResponse = await this.proxy.Client.SendAsync(httpRequest, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
    
            return new PostResponse
            {
                StatusCode = httpResponse.StatusCode,
                RawContent = httpResponse.Content,
                RawHeaders = httpResponse.Headers,
                ReasonPhrase = httpResponse.ReasonPhrase
            };
        }
        
    }
    #pragma warning restore 1591
}
