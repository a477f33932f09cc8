/*
 * Handles the conversation starters collection: GET lists them and POST creates one. Both go
 * through the ApiClient that the constructor receives and shares with the ConversationStarterUuid
 * sub-resource it builds. The methods follow the same order: fixed relative URL, required Bearer
 * token, caller headers, the optional validation callback and JSON body for Post, a default
 * cancellation token, then send and wrap. GetResponse and PostResponse decode a 200 body on first
 * Content access and cache it, into GetOKContent (a links collection) or PostOKContent (the
 * starter's fields). Inside this namespace, GetResponse and GetOKContent mean the types declared
 * here, because the enclosing namespace is searched before the using directive for the uuid
 * namespace, which declares types with the same names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Organization.ConversationStarters.ConversationStarterUuid;
namespace Melvimex.Communication.Api.Resources.Organization.ConversationStarters
{
    /// <summary>
    /// Entry point for the collection URL; item operations are reached through the
    /// ConversationStarterUuid property.
    /// </summary>
    public class ConversationStartersResourceType
    {
        /// <summary>
        /// Proxy to the api client that created this resource
        /// </summary>
        private readonly ApiClient proxy;

        /// <summary>
        /// Has a private setter, and only the constructor assigns it, so it holds the same instance
        /// for the life of this object.
        /// </summary>
        public ConversationStarterUuidResourceType ConversationStarterUuid { get; private set; }

        internal ConversationStartersResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // Passing the same proxy means token, client and callback changes on the ApiClient
            // reach both resource objects.
            ConversationStarterUuid = new ConversationStarterUuidResourceType(proxy);
        }

        /// <remarks>
        /// Relative uri for this resource: organization/conversation_starters
        /// </remarks>
        public string Url 
        { 
            // Get and Post repeat this literal rather than reading Url, so the two must be edited
            // together.
            get { return "organization/conversation_starters"; } 
        }

        /// <summary>
        /// Lists conversation starters. With no uri parameter to check, the only early failure is
        /// the missing-token exception, thrown before anything is sent.
        /// </summary>
        public virtual async Task<GetResponse> Get(CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var _url = "organization/conversation_starters";

            var _req = new HttpRequestMessage(new HttpMethod("GET"), _url);
            // Checked on each call, so setting OAuthAccessToken later takes effect on the next
            // request.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // If there are additional headers that needs to be set on this
            // request they are processed here
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    // Added after Authorization. HttpRequestHeaders refuses content headers such
                    // as Content-Type, and would throw here for them.
                    _req.Headers.Add(header.Key, header.Value);
                }
            }            

            // Create a cancellation source so we can cancel this request
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) {
                // Used only when the caller passed no token; the factory gets the finished
                // request.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            } 

            // Send the request
            HttpResponseMessage _resp;
            // A caller's token takes precedence; with neither a token nor a factory, the request
            // is sent with no token and can't be cancelled through this call.
            if (cancellationToken.HasValue) {
                // The ApiClient's ConfigAwait setting decides whether the rest of this method
                // resumes on the captured context.
                _resp = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);    
            } else {
                // Error statuses come back inside the response rather than as exceptions, since
                // SendAsync does not throw on error status codes.
                _resp = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait); 
            }        

            // Wrap response and return
            return new GetResponse
            {
                StatusCode = _resp.StatusCode,
                RawContent = _resp.Content,
                RawHeaders = _resp.Headers,
                ReasonPhrase = _resp.ReasonPhrase
            };
        }

        /// <summary>
        /// Creates a conversation starter from contentBody. The response wraps the server's answer,
        /// which is decoded into PostOKContent only on a 200.
        /// </summary>
        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var _url = "organization/conversation_starters";

            var _req = new HttpRequestMessage(new HttpMethod("POST"), _url);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                _req.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // If there are additional headers that needs to be set on this
            // request they are processed here
            if (additionalHeaders != null)
            {
                foreach (var header in additionalHeaders)
                {
                    _req.Headers.Add(header.Key, header.Value);
                }
            }
            
            // Serialize request body
            if (proxy.OnValidationError != null && !contentBody.Validate()) {
                // Runs only when a callback is set and Validate returned false; after the callback
                // returns, the body is still sent unchanged.
                proxy.OnValidationError(contentBody);
            }
            // Serialized with Json.NET through JsonMediaTypeFormatter. Properties use their
            // JsonProperty names, and nullable ones set to null are omitted. IsPersonal is always
            // written, so an unset value goes out as false.
            _req.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            // Create a cancellation source so we can cancel this request
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) {
                // Runs after the body is attached, so the factory receives the complete request.
                cancellationToken = proxy.DefaultCancelTokenFactory(_req);
            } 

            // Send the request
            HttpResponseMessage _resp;
            if (cancellationToken.HasValue) {
                _resp = await proxy.Client.SendAsync(_req, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);    
            } else {
                _resp = await proxy.Client.SendAsync(_req, completionOption).ConfigureAwait(proxy.ConfigAwait); 
            }        

            // Wrap response and return
            return new PostResponse
            {
                StatusCode = _resp.StatusCode,
                RawContent = _resp.Content,
                RawHeaders = _resp.Headers,
                ReasonPhrase = _resp.ReasonPhrase
            };
        }
    }

    /// <summary>
    /// Wraps the list call; Content decodes to this namespace's GetOKContent, not the uuid one.
    /// </summary>
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // Later reads return the cached body. A null result is not cached, so on a non-200
                // response each read goes through the switch again and returns null.
                if(_typedContent != null) 
                {
                    return _typedContent;
                }

                switch(this.StatusCode) 
                {
                    case System.Net.HttpStatusCode.OK:
                        // Waits synchronously on ReadAsAsync; ConfigureAwait(false) keeps its
                        // continuation off the caller's synchronization context while GetResult
                        // blocks that thread.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        return _typedContent;    
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null unless the status was 200 and the body was decoded.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return Content as GetOKContent;
            }
        }
    }

    /// <summary>
    /// Body of a 200 list response, with each entry typed as EntityConversationStarter.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Static and shared by all instances; Validate applies it to the Links collection as a
        /// whole.
        /// </summary>
        public static ValidatorArray Links_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Filled from the JSON key "links"; if the key is missing, the property stays null.
        /// </summary>
        [JsonProperty(@"links")]
        public ICollection<EntityConversationStarter> Links { get; set; }

        /// <summary>
        /// Only Links is checked, and only when a caller invokes this; GetResponse does not call it
        /// while decoding.
        /// </summary>
        public bool Validate()
        {
            return Links_Validator.Validate(Links);
        }
    }

    /// <summary>
    /// Wraps the create call, with the same lazy, cached decoding as GetResponse but targeting
    /// PostOKContent.
    /// </summary>
    public class PostResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if(_typedContent != null) 
                {
                    return _typedContent;
                }

                switch(this.StatusCode) 
                {
                    case System.Net.HttpStatusCode.OK:
                        // Decoded only for 200 OK; any other status, including other 2xx codes
                        // such as 201, leaves Content null.
                        _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        return _typedContent;    
                }
                return _typedContent;
            }
        }

        public virtual PostOKContent ContentOK
        {
            get
            {
                return Content as PostOKContent;
            }
        }
    }

    /// <summary>
    /// Body sent by Post. It declares the same properties, JSON names and validators as
    /// PostOKContent and the single-item GetOKContent.
    /// </summary>
    public class PostRequestParameter
    {
        public static ValidatorString Description_Validator = new ValidatorString(255, null, null, true);

        /// <summary>
        /// Same pattern as Email in the other payload classes: dot-separated runs of letters,
        /// digits and the listed symbols before "@", and dot-separated labels after it.
        /// </summary>
        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", false);

        public static ValidatorBase IsValidEmail_Validator = new ValidatorBase(false);

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorString IntroductionText_Validator = new ValidatorString(4096, null, null, true);

        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, false);

        public static ValidatorBase IsPersonal_Validator = new ValidatorBase(true);

        public static ValidatorBase IsDatetimeAdded_Validator = new ValidatorBase(false);

        public static ValidatorBase IsSubjectEditable_Validator = new ValidatorBase(false);

        public static ValidatorBase CanOverwriteRecipient_Validator = new ValidatorBase(false);

        /// <summary>
        /// Written as JSON null when unset, since no NullValueHandling is given.
        /// </summary>
        [JsonProperty(@"description")]
        public string Description { get; set; }

        // [maxLength: 255]
        [JsonProperty(@"email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        /// <summary>
        /// Omitted from the JSON when null, because of NullValueHandling.Ignore.
        /// </summary>
        [JsonProperty(@"isValidEmail", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsValidEmail { get; set; }

        /// <summary>
        /// Optional contact id
        /// </summary>
        [JsonProperty(@"id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Has no NullValueHandling, so, like Description, it is sent as JSON null when unset.
        /// </summary>
        [JsonProperty(@"introductionText")]
        public string IntroductionText { get; set; }

        // [maxLength: 255]
        [JsonProperty(@"subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }

        /// <summary>
        /// Whether the conversation is from a personal user or a system email
        /// </summary>
        [JsonProperty(@"isPersonal")]
        public bool IsPersonal { get; set; }

        /// <summary>
        /// Use a &lt;datetime&gt; tag for the subject
        /// </summary>
        [JsonProperty(@"isDatetimeAdded", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsDatetimeAdded { get; set; }

        /// <summary>
        /// @Deprecated Keep this value false
        /// </summary>
        [JsonProperty(@"isSubjectEditable", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSubjectEditable { get; set; }

        [JsonProperty(@"canOverwriteRecipient", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanOverwriteRecipient { get; set; }

        /// <summary>
        /// Post calls this only when OnValidationError is set. &amp;&amp; stops at the first
        /// failing check, and only description, introduction text and isPersonal are tested.
        /// </summary>
        public bool Validate()
        {
            return Description_Validator.Validate(Description)
                 && IntroductionText_Validator.Validate(IntroductionText)
                 && IsPersonal_Validator.Validate(IsPersonal);
        }
    }

    /// <summary>
    /// Body of a 200 create response; it declares the same properties and JSON names as
    /// PostRequestParameter.
    /// </summary>
    public class PostOKContent : ResponseContent
    {
        public static ValidatorString Description_Validator = new ValidatorString(255, null, null, true);

        public static ValidatorString Email_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", false);

        public static ValidatorBase IsValidEmail_Validator = new ValidatorBase(false);

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, false);

        public static ValidatorString IntroductionText_Validator = new ValidatorString(4096, null, null, true);

        public static ValidatorString Subject_Validator = new ValidatorString(255, null, null, false);

        public static ValidatorBase IsPersonal_Validator = new ValidatorBase(true);

        public static ValidatorBase IsDatetimeAdded_Validator = new ValidatorBase(false);

        public static ValidatorBase IsSubjectEditable_Validator = new ValidatorBase(false);

        public static ValidatorBase CanOverwriteRecipient_Validator = new ValidatorBase(false);

        [JsonProperty(@"description")]
        public string Description { get; set; }

        // [maxLength: 255]
        [JsonProperty(@"email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }

        [JsonProperty(@"isValidEmail", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsValidEmail { get; set; }

        /// <summary>
        /// Optional contact id
        /// </summary>
        [JsonProperty(@"id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(@"introductionText")]
        public string IntroductionText { get; set; }

        // [maxLength: 255]
        [JsonProperty(@"subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; }

        /// <summary>
        /// Whether the conversation is from a personal user or a system email
        /// </summary>
        [JsonProperty(@"isPersonal")]
        public bool IsPersonal { get; set; }

        /// <summary>
        /// Use a &lt;datetime&gt; tag for the subject
        /// </summary>
        [JsonProperty(@"isDatetimeAdded", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsDatetimeAdded { get; set; }

        /// <summary>
        /// @Deprecated Keep this value false
        /// </summary>
        [JsonProperty(@"isSubjectEditable", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsSubjectEditable { get; set; }

        [JsonProperty(@"canOverwriteRecipient", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CanOverwriteRecipient { get; set; }

        /// <summary>
        /// PostResponse does not call this while decoding, so a caller who wants the check runs it
        /// on ContentOK.
        /// </summary>
        public bool Validate()
        {
            return Description_Validator.Validate(Description)
                 && IntroductionText_Validator.Validate(IntroductionText)
                 && IsPersonal_Validator.Validate(IsPersonal);
        }
    }
}
