/*
 * Covers the "signup/subscription" endpoint. Get looks a subscription up by a subscriptionId query
 * parameter, and Put sends a PutRequestParameter holding an email and a subscription id as a JSON
 * body. SubscriptionResourceType holds the shared ApiClient and builds the nested Create and
 * Upgrade resources on that same client. Each call adds the caller's headers, takes a cancellation
 * token from the caller or the client's factory, and sends through the client's HttpClient. It
 * returns the status, headers, reason phrase and unread content, and error statuses come back in
 * the result, not as exceptions. Put checks its body only when the client has a validation
 * callback, and a failed check does not stop the request.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // hiding inherited member
#pragma warning disable 472 // == cannot be used with values of this type
#pragma warning disable 1573 // parameter has no matching param tag in the XML comment
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
using System.Linq;

namespace Melvimex.Communication.Api.Resources.Signup.Subscription
{
    /// <summary>
    /// The response for Get
    /// </summary>
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
    }
    /// <summary>
    /// PutRequestParameter
    /// </summary>
    public class PutRequestParameter
    {
        #pragma warning disable 1591

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }
        
        [Newtonsoft.Json.JsonProperty("subscriptionId")]
        public string SubscriptionId { get; set; }
        
        /// <summary>
        /// A method that checks if all the retrieved/constructed properties meet their validation needs.
        /// </summary>
        public bool Validate()
        {
            // The && short-circuits, so SubscriptionId_Validator is not run when Email fails; the
            // result is true only when both checks pass.
            return 
            Email_Validator.Validate(Email) && 
            SubscriptionId_Validator.Validate(SubscriptionId);
        }

        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            255,
            null,
            @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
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
    /// The response for Put
    /// </summary>
    public class PutResponse : Melvimex.Communication.Api.Base.Response
    {
    }
    /// <summary>
    /// Subscription resource type
    /// </summary>
    public class SubscriptionResourceType
    {
        /// <summary>
        /// This client is shared with the parent Signup resource and passed unchanged to Create and
        /// Upgrade.
        /// </summary>
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        /// <summary>
        /// Create
        /// </summary>
        public Melvimex.Communication.Api.Resources.Signup.Subscription.Create.CreateResourceType Create { get; private set; }
        /// <summary>
        /// Upgrade
        /// </summary>
        public Melvimex.Communication.Api.Resources.Signup.Subscription.Upgrade.UpgradeResourceType Upgrade { get; private set; }

        /// <summary>
        /// The child resources are created once here and keep the same client, so Create and
        /// Upgrade requests use the same HttpClient, token and callbacks as this resource.
        /// </summary>
        internal SubscriptionResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
            this.Create = new Melvimex.Communication.Api.Resources.Signup.Subscription.Create.CreateResourceType(proxy);
            this.Upgrade = new Melvimex.Communication.Api.Resources.Signup.Subscription.Upgrade.UpgradeResourceType(proxy);
        }

        /// <summary>
        /// "signup/subscription"
        /// </summary>
        public string Url {
            get {
                return "signup/subscription";
            }
        }
        /// <summary>
        /// Controller to verify the signup process, to get information of the subscription
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string subscriptionId, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "signup/subscription";
            string queryString = string.Empty;
            // subscriptionId is added only when its GetAsString form is not null, empty or
            // whitespace. UrlEncode escapes it, so "ab/12" gives
            // "signup/subscription?subscriptionId=ab%2f12", while "  " leaves the path as
            // "signup/subscription".
            queryString += string.IsNullOrWhiteSpace(subscriptionId == null ? null : Melvimex.Communication.Api.ApiClient.GetAsString(subscriptionId)) ? "" : (queryString.Any() ? "&" : "") + "subscriptionId=" + System.Web.HttpUtility.UrlEncode(Melvimex.Communication.Api.ApiClient.GetAsString(subscriptionId));
            resourceUrl += queryString.Any() ? "?" + queryString : "";
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), resourceUrl);
            // These headers are added before the cancellation factory runs, so the factory sees
            // them; content headers such as Content-Type are rejected here with an exception.
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // The factory is asked only when the caller passes no token, and it receives the
            // request with the query already in its URI.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            // When no token comes from either source, the GET cannot be cancelled.
            if (cancellationToken != null)
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // The HttpResponseMessage itself is not kept; only its status, unread content, headers
            // and reason phrase are carried on.
            var result = new GetResponse {
                StatusCode = response.StatusCode, 
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

            return result;
        }
        /// <summary>
        /// Clean way to set some status fields on the subscription
        /// </summary>
        /// <param name="contentBody">
        /// object containing data to send
        /// </param>
        public virtual async System.Threading.Tasks.Task<PutResponse> Put(
        PutRequestParameter contentBody,
        System.Nullable<System.Threading.CancellationToken> cancellationToken = null,
        System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
        System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "signup/subscription";
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), resourceUrl);
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // A null contentBody throws here only when a callback is set. A failed check calls the
            // callback with the body and the PUT is still sent, unless the callback throws.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // Json.NET writes the body using "email" and "subscriptionId" as the property names.
            httpRequestMessage.Content = new System.Net.Http.ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            if (cancellationToken != null)
            {
                // The client's ConfigAwait value decides whether the rest of the method resumes on
                // the captured context.
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Statuses such as 404 arrive here as an ordinary result, not as an exception.
            var result = new PutResponse {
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
