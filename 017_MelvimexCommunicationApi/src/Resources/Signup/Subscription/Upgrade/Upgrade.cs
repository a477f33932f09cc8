/*
 * Calls the "signup/subscription/upgrade" endpoint, which, unlike the other signup calls, requires
 * a bearer token. Get reads by a subscriptionId query parameter, and Post sends an organization
 * name and a subscription id as a JSON body. Both methods refuse to send when the shared ApiClient
 * has no OAuthAccessToken. Otherwise they add the caller's headers, take a cancellation token from
 * the caller or the client's factory, and send through the client's HttpClient. They return the
 * status, headers, reason phrase and unread content. Post checks its body only when the client has
 * a validation callback, and it sends even when the check fails.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // hiding inherited member
#pragma warning disable 472 // == cannot be used with values of this type
#pragma warning disable 1573 // parameter has no matching param tag in the XML comment
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Signup.Subscription.Upgrade
{
    /// <summary>
    /// The response for Get
    /// </summary>
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
    }
    /// <summary>
    /// PostRequestParameter
    /// </summary>
    public class PostRequestParameter
    {
        #pragma warning disable 1591

        [Newtonsoft.Json.JsonProperty("organizationName")]
        public string OrganizationName { get; set; }
        
        [Newtonsoft.Json.JsonProperty("subscriptionId")]
        public string SubscriptionId { get; set; }
        
        /// <summary>
        /// A method that checks if all the retrieved/constructed properties meet their validation needs.
        /// </summary>
        public bool Validate()
        {
            // OrganizationName is checked first, and SubscriptionId only if that passes; the
            // result is true only when both pass.
            return 
            OrganizationName_Validator.Validate(OrganizationName) && 
            SubscriptionId_Validator.Validate(SubscriptionId);
        }

        /// <summary>
        /// Both validators take identical arguments, so the two fields are held to one rule set.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString OrganizationName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            255,
            1,
            null,
            true
            );
        public static Melvimex.Communication.Api.Base.ValidatorString SubscriptionId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            255,
            1,
            null,
            true
            );

#pragma warning restore 1591
    }
    /// <summary>
    /// The response for Post
    /// </summary>
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
    }
    /// <summary>
    /// Upgrade resource type
    /// </summary>
    public class UpgradeResourceType
    {
        /// <summary>
        /// This is the shared client. Its OAuthAccessToken is read on each call, so a token set
        /// after construction is used by the next request.
        /// </summary>
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        internal UpgradeResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// "signup/subscription/upgrade"
        /// </summary>
        public string Url {
            get {
                return "signup/subscription/upgrade";
            }
        }
        /// <summary>
        /// the user views this page after null signing up for trial on the main Melvimex app
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string subscriptionId, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "signup/subscription/upgrade";
            string queryString = string.Empty;
            // subscriptionId goes into the query only when its GetAsString form has non-whitespace
            // content; "s 1" becomes "signup/subscription/upgrade?subscriptionId=s+1".
            queryString += string.IsNullOrWhiteSpace(subscriptionId == null ? null : Melvimex.Communication.Api.ApiClient.GetAsString(subscriptionId)) ? "" : (queryString.Any() ? "&" : "") + "subscriptionId=" + System.Web.HttpUtility.UrlEncode(Melvimex.Communication.Api.ApiClient.GetAsString(subscriptionId));
            resourceUrl += queryString.Any() ? "?" + queryString : "";
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), resourceUrl);
            // Only proxy.OAuthAccessToken is checked, so a null or empty value throws even when
            // additionalHeaders carries an Authorization entry. Because the method is async, the
            // InvalidOperationException is stored in the returned task and surfaces when the task
            // is awaited, and nothing is sent.
            if (string.IsNullOrEmpty(proxy.OAuthAccessToken) == false) {
            // The value is "Bearer " followed by the token exactly as stored, so a token that
            // already starts with "Bearer " would be sent with the prefix twice.
            httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else {
              throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // The caller's headers are added after Authorization and go into the request headers,
            // where content headers are rejected.
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // A token from the caller wins. Otherwise the factory is asked, and it sees the
            // request with Authorization and the query already set.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Statuses such as 401 are returned here rather than thrown, with the content left
            // unread.
            var result = new GetResponse {
                StatusCode = response.StatusCode, 
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

            return result;
        }
        /// <summary>
        /// This will be called from the signup flow by the main Melvimex website, this is where it will comminicate with other API's to upgrade the trial user
        /// </summary>
        /// <param name="contentBody">
        /// object containing data to send
        /// </param>
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(
        PostRequestParameter contentBody,
        System.Nullable<System.Threading.CancellationToken> cancellationToken = null,
        System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
        System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "signup/subscription/upgrade";
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), resourceUrl);
            // This is the same token guard as in Get. It runs before validation, so a missing
            // token fails the call even when the body is valid.
            if (string.IsNullOrEmpty(proxy.OAuthAccessToken) == false) {
            httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else {
              throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // Validation runs only when there is an OnValidationError callback. On failure it
            // notifies the callback and does not stop the POST.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // Json.NET writes the body with "organizationName" and "subscriptionId" as the
            // property names.
            httpRequestMessage.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            // When the caller passes no token and the client has no factory, the POST cannot be
            // cancelled.
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            var result = new PostResponse {
                StatusCode = response.StatusCode, 
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

            return result;
        }
    }
}
#pragma warning restore  108
#pragma warning restore  114
#pragma warning restore  472
#pragma warning restore 1573
#pragma warning restore 1591
