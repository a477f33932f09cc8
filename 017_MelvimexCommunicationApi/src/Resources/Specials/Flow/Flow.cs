/*
 * Fetches the flow settings for a conversation from "specials/flow" and exposes them as typed
 * data. FlowResourceType.Get requires the shared ApiClient's OAuthAccessToken, sends the
 * conversation id as a conversation_uuid query parameter and returns a GetResponse around the
 * unread content. GetResponse.Content turns that content into GetOKContent only for status 200, on
 * first access, and caches it; ContentOK returns the same object already cast to GetOKContent.
 * GetOKContent holds the reply permissions, the special id and the list of response definitions,
 * with a Validate method that checks most of them.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // hiding inherited member
#pragma warning disable 472 // == cannot be used with values of this type
#pragma warning disable 1573 // parameter has no matching param tag in the XML comment
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
using System.Linq;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Specials.Flow
{
    /// <summary>
    /// Flow resource type
    /// </summary>
    public class FlowResourceType
    {
        /// <summary>
        /// This is the shared client, and its token is read on each call.
        /// </summary>
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        internal FlowResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// "specials/flow"
        /// </summary>
        public string Url {
            get {
                return "specials/flow";
            }
        }
        /// <summary>
        /// Zendt een flow example
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string conversationUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "specials/flow";
            string queryString = string.Empty;
            // The query key is "conversation_uuid", not the parameter's name. It is added only
            // when GetAsString gives non-whitespace text, so "c-1" produces
            // "specials/flow?conversation_uuid=c-1".
            queryString += string.IsNullOrWhiteSpace(conversationUuid == null ? null : Melvimex.Communication.Api.ApiClient.GetAsString(conversationUuid)) ? "" : (queryString.Any() ? "&" : "") + "conversation_uuid=" + System.Web.HttpUtility.UrlEncode(Melvimex.Communication.Api.ApiClient.GetAsString(conversationUuid));
            resourceUrl += queryString.Any() ? "?" + queryString : "";
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), resourceUrl);
            // Only proxy.OAuthAccessToken counts here. A null or empty token faults the returned
            // task with InvalidOperationException before anything is sent.
            if (string.IsNullOrEmpty(proxy.OAuthAccessToken) == false) {
            httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else {
              throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // The caller's headers are added after Authorization; content headers such as
            // Content-Type are rejected with an exception.
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // The factory is asked only when the caller passes no token, and it sees the complete
            // request.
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
            // The content is left unread here; it is deserialized later, when GetResponse.Content
            // is first read.
            var result = new GetResponse {
                StatusCode = response.StatusCode, 
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };

            return result;
        }
    }
    /// <summary>
    /// Flow data in JSON format
    /// </summary>
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        #pragma warning disable 1591

        /// <summary>
        /// Whether a recipient of the conversation is allowed to reply as a usual conversation message
        /// </summary>
        [Newtonsoft.Json.JsonProperty("allowNormalReply")]
        public bool AllowNormalReply { get; set; }
        /// <summary>
        /// Whether a recipient of the conversation is allowed to quote messages
        /// </summary>
        [Newtonsoft.Json.JsonProperty("allowQuote")]
        public bool AllowQuote { get; set; }
        /// <summary>
        /// Whether a recipient of the conversation is allowed to add recipients
        /// </summary>
        [Newtonsoft.Json.JsonProperty("allowAddAnyRecipient")]
        public bool AllowAddAnyRecipient { get; set; }
        /// <summary>
        /// List of email addresses who can be added more as recipients
        /// </summary>
        [Newtonsoft.Json.JsonProperty("allowedAddRecipients", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> AllowedAddRecipients { get; set; }
        
        /// <summary>
        /// The subscription identifier of the Melvimex account the message is initiated on if nog logged in
        /// </summary>
        [Newtonsoft.Json.JsonProperty("specialId")]
        public string SpecialId { get; set; }
        
        /// <summary>
        /// enum message directions to represent the respond options back
        /// </summary>
        [Newtonsoft.Json.JsonProperty("responses")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.MessageDefinition> Responses { get; set; }
        
        /// <summary>
        /// A method that checks if all the retrieved/constructed properties meet their validation needs.
        /// </summary>
        public bool Validate()
        {
            // The checks short-circuit in order and stop at the first validator that fails.
            // AllowedAddRecipients does not take part in this check.
            return 
            AllowNormalReply_Validator.Validate(AllowNormalReply) && 
            AllowQuote_Validator.Validate(AllowQuote) && 
            AllowAddAnyRecipient_Validator.Validate(AllowAddAnyRecipient) && 
            SpecialId_Validator.Validate(SpecialId) && 
            Responses_Validator.Validate(Responses);
        }

        public static Melvimex.Communication.Api.Base.ValidatorBase AllowNormalReply_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorBase AllowQuote_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorBase AllowAddAnyRecipient_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorArray AllowedAddRecipients_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(
            null,
            null,
            false,
            false);
        public static Melvimex.Communication.Api.Base.ValidatorString SpecialId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            true
            );
        public static Melvimex.Communication.Api.Base.ValidatorArray Responses_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(
            null,
            null,
            false,
            true);

#pragma warning restore 1591
    }
    /// <summary>
    /// The response for Get
    /// </summary>
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        /// <summary>
        /// This caches the deserialized body. It stays null for every status other than 200.
        /// </summary>
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        /// <summary>
        /// Gets the typed response content.
        /// </summary>
        /// <value>
        /// The typed response content.
        /// </value>
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // Once this field is set, later reads return the cached object without reading
                // RawContent again, so a successful body is deserialized at most once.
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                // Only status 200 is deserialized. For 404, 500 or any other code the getter
                // returns null, and it goes through this check again on each access.
                switch ((int)StatusCode)
                {
                    case 200:
                        // This blocks the calling thread until ReadAsAsync finishes with its
                        // default formatters; ConfigureAwait(false) keeps the continuation off any
                        // captured context. If the read yields null, nothing is cached and the
                        // next access reads again.
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        return _typedContent;
                    default:
                        return _typedContent;
                }
            }
        }

        /// <summary>
        /// Flow data in JSON format
        /// </summary>
        public virtual GetOKContent ContentOK { get { return this.Content as GetOKContent; } }
    }
}
#pragma warning restore  108
#pragma warning restore  114
#pragma warning restore  472
#pragma warning restore 1573
#pragma warning restore 1591
