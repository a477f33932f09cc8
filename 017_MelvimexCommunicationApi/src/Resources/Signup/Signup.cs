/*
 * Starts a signup on the service. PostRequestParameter carries the email and the optional captcha
 * values, and SignupResourceType.Post sends it as a JSON POST to the relative path "signup"
 * through the shared ApiClient. SignupResourceType also builds the Create, Invite, Join and
 * Subscription resource objects on that same client, so all of them use one HttpClient and one set
 * of callbacks and cancellation defaults. Post checks the body only when the client has a
 * validation callback, and it sends the request whatever the outcome. It wraps the raw reply in a
 * PostResponse without reading the reply's body.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // hiding inherited member
#pragma warning disable 472 // == cannot be used with values of this type
#pragma warning disable 1573 // parameter has no matching param tag in the XML comment
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
namespace Melvimex.Communication.Api.Resources.Signup
{
    /// <summary>
    /// PostRequestParameter
    /// </summary>
    public class PostRequestParameter
    {
        #pragma warning disable 1591

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }
        
        /// <summary>
        /// When a captcha value is null, Json.NET leaves it out of the serialized body instead of
        /// writing it as null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("captchaSolution", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string CaptchaSolution { get; set; }
        
        [Newtonsoft.Json.JsonProperty("captchaSitekey", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string CaptchaSitekey { get; set; }
        
        /// <summary>
        /// A method that checks if all the retrieved/constructed properties meet their validation needs.
        /// </summary>
        public bool Validate()
        {
            // The result depends on Email alone, as checked by Email_Validator; the captcha values
            // have no effect on it.
            return 
            Email_Validator.Validate(Email);
        }

        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            255,
            null,
            @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
            true
            );
        public static Melvimex.Communication.Api.Base.ValidatorString CaptchaSolution_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            false
            );
        public static Melvimex.Communication.Api.Base.ValidatorString CaptchaSitekey_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            false
            );

#pragma warning restore 1591
    }
    /// <summary>
    /// The response for Post
    /// </summary>
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
    }
}

#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // hiding inherited member
#pragma warning disable 472 // == cannot be used with values of this type
#pragma warning disable 1573 // parameter has no matching param tag in the XML comment
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
namespace Melvimex.Communication.Api.Resources.Signup
{
    /// <summary>
    /// Signup resource type
    /// </summary>
    public class SignupResourceType
    {
        /// <summary>
        /// This is the shared client. Its Client, OnValidationError, DefaultCancelTokenFactory and
        /// ConfigAwait members are read on each request this type sends.
        /// </summary>
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        /// <summary>
        /// Create
        /// </summary>
        public Melvimex.Communication.Api.Resources.Signup.Create.CreateResourceType Create { get; private set; }
        /// <summary>
        /// Invite
        /// </summary>
        public Melvimex.Communication.Api.Resources.Signup.Invite.InviteResourceType Invite { get; private set; }
        /// <summary>
        /// Join
        /// </summary>
        public Melvimex.Communication.Api.Resources.Signup.Join.JoinResourceType Join { get; private set; }
        /// <summary>
        /// Subscription
        /// </summary>
        public Melvimex.Communication.Api.Resources.Signup.Subscription.SubscriptionResourceType Subscription { get; private set; }

        /// <summary>
        /// Each child resource gets this same client instance, so any of them that reads the
        /// client's settings at call time sees the current values.
        /// </summary>
        internal SignupResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
            this.Create = new Melvimex.Communication.Api.Resources.Signup.Create.CreateResourceType(proxy);
            this.Invite = new Melvimex.Communication.Api.Resources.Signup.Invite.InviteResourceType(proxy);
            this.Join = new Melvimex.Communication.Api.Resources.Signup.Join.JoinResourceType(proxy);
            this.Subscription = new Melvimex.Communication.Api.Resources.Signup.Subscription.SubscriptionResourceType(proxy);
        }

        /// <summary>
        /// "signup"
        /// </summary>
        public string Url {
            // This is the relative path for this resource; Post uses the same literal directly
            // instead of reading this property.
            get {
                return "signup";
            }
        }
        /// <summary>
        /// Clean way to start a signup-process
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
            string resourceUrl = "signup";
            // The path is relative, so the HttpClient resolves it against its base address when
            // the request is sent.
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), resourceUrl);
            // The entries go into the request header collection, which rejects content headers
            // such as Content-Type by throwing; a null dictionary adds nothing.
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // Validation runs only when the client has an OnValidationError callback, and with one
            // set, a null contentBody throws here. A failed check calls the callback with the body
            // and then carries on, so the request is still sent unless the callback throws.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // The JSON formatter serializes through Json.NET, so the JsonProperty names and null
            // handling on PostRequestParameter decide what goes over the wire.
            httpRequestMessage.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // A token passed by the caller takes precedence. The client's factory is asked only
            // when the caller passes none, and it receives the finished request with its headers
            // and body attached.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(httpRequestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            // When neither the caller nor a factory supplies a token, the request is sent without
            // cancellation.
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
            // Non-success status codes do not throw; they come back in this result. The content is
            // left unread, and the caller reads it through RawContent.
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
