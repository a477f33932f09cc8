/*
 * Fetches the list of flow initiations from "specials/flow_initiations" and exposes it as typed
 * data. FlowInitiationsResourceType.Get takes no query parameters, requires the shared ApiClient's
 * OAuthAccessToken and returns a GetResponse wrapping the unread reply. GetResponse.Content turns
 * a 200 body into GetOKContent on first access and caches it. Any other status gives null, and
 * ContentOK returns the same object already cast to GetOKContent.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // hiding inherited member
#pragma warning disable 472 // == cannot be used with values of this type
#pragma warning disable 1573 // parameter has no matching param tag in the XML comment
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Specials.FlowInitiations
{
    /// <summary>
    /// FlowInitiations resource type
    /// </summary>
    public class FlowInitiationsResourceType
    {
        /// <summary>
        /// This is the shared client. Its OAuthAccessToken is read on each call, so a token set
        /// after construction is used by the next request.
        /// </summary>
        private readonly Melvimex.Communication.Api.ApiClient proxy;

        internal FlowInitiationsResourceType(Melvimex.Communication.Api.ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// "specials/flow_initiations"
        /// </summary>
        public string Url {
            get {
                return "specials/flow_initiations";
            }
        }
        /// <summary>
        /// Zendt een flow_initiation example
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            string resourceUrl = "specials/flow_initiations";
            // The path is fixed and has no query string; it is resolved against the HttpClient's
            // base address.
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), resourceUrl);
            // A null or empty OAuthAccessToken faults the returned task with
            // InvalidOperationException before anything is sent, and an Authorization entry in
            // additionalHeaders does not avoid this.
            if (string.IsNullOrEmpty(proxy.OAuthAccessToken) == false) {
            httpRequestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else {
              throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // The caller's headers are added after Authorization; content headers are rejected by
            // the request header collection.
            if (additionalHeaders != null) {
                foreach (var item in additionalHeaders) {
                    httpRequestMessage.Headers.Add(item.Key, item.Value);
                }
            }
            // The factory is used only when the caller passes no token, and it receives the
            // finished request.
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
            // Error statuses return normally here, with the content left unread for
            // GetResponse.Content.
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

        [Newtonsoft.Json.JsonProperty("flowInitiations")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntityFlowInitiation> FlowInitiations { get; set; }
        
        /// <summary>
        /// A method that checks if all the retrieved/constructed properties meet their validation needs.
        /// </summary>
        public bool Validate()
        {
            // The result comes from FlowInitiations_Validator alone.
            return 
            FlowInitiations_Validator.Validate(FlowInitiations);
        }

        public static Melvimex.Communication.Api.Base.ValidatorArray FlowInitiations_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(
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
        /// This caches the deserialized body and stays null unless a status 200 read produced an
        /// object.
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
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                // Only status 200 is deserialized. Any other code returns null and is checked
                // again on each access.
                switch ((int)StatusCode)
                {
                    case 200:
                        // This blocks the calling thread until the read completes. A null result
                        // is not cached, so the next access reads the content again.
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
