/*
 * Fetches details of one message definition with an authenticated GET and exposes the nested flow
 * resource. The constructor builds Flow with the same ApiClient, so both resources share one
 * token, HttpClient and cancel-token factory. Get checks the identifier, fills it into the path,
 * adds the bearer token and any extra headers, and sends. It returns the reply as a MessageDefUuid
 * GetResponse whose typed body is read only on demand.
 */
namespace Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid
{
    /// <summary>
    /// Type of MessageDefUuid Resource
    /// </summary>
    public class MessageDefUuidResourceType
    {
        #region Private Members

        /// <summary>
        /// Read on every call, so a token changed on the client after construction is picked up by
        /// the next request.
        /// </summary>
        private readonly ApiClient proxy;

        #endregion // Private Members

        #region Properties

        #region Resources

        /// <summary>
        /// Flow Resource
        /// </summary>
        public Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid.Flow.FlowResourceType Flow { get; private set; }

        #endregion // Resources

        #endregion // Properties

        #region Construction/destruction/initialization

        /// <summary>
        /// Constructor
        /// </summary>
        internal MessageDefUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;

            // Flow receives the same proxy, so setting OAuthAccessToken once serves both levels.
            this.Flow = new Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid.Flow.FlowResourceType(proxy);
        }

        #endregion // Construction/destruction/initialization

        #region Resource functions

        /// <summary>
        /// Get-url for the MessageDefUuid Resource
        /// </summary>
        public string Url
        {
            get
            {
                // Template with its placeholder unfilled; Get uses its own literal, not this
                // property.
                return "specials/message_definitions/{message_def_uuid}";
            }
        }

        /// <summary>
        /// Returns details about the message definition
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <param name="completionOption"></param>
        /// <returns>Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid.GetResponse</returns>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string messageDefUuid, System.Nullable<System.Threading.CancellationToken> cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
        {
            var url = "specials/message_definitions/{message_def_uuid}";

            // The check happens before any request is built; for a string argument, ToString
            // returns the string itself.
            if (string.IsNullOrWhiteSpace(messageDefUuid?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter messageDefUuid cannot be null or empty!");
            }
            // Substituted as-is. For example, "x1" produces specials/message_definitions/x1,
            // resolved by HttpClient relative to its BaseAddress.
            url = url.Replace("{message_def_uuid}", messageDefUuid.ToString());

            var httpMethod = new System.Net.Http.HttpMethod("GET");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(httpMethod, url);

            // Only a non-empty token passes; null or empty throws InvalidOperationException before
            // sending.
            if (!string.IsNullOrEmpty(this.proxy.OAuthAccessToken))
            {
                httpRequestMessage.Headers.Add("Authorization", "Bearer " + this.proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Next add additional headers
            if (additionalHeaders != null)
            {
                foreach (var pair in additionalHeaders)
                {
                    // Added after Authorization. Content headers such as Content-Type cannot go on
                    // request headers, and HttpHeaders throws for them.
                    httpRequestMessage.Headers.Add(pair.Key, pair.Value);
                }
            }

            // The factory sees the complete request, headers included, and runs only when the
            // caller passed no token.
            if (cancellationToken == null && this.proxy.DefaultCancelTokenFactory != null)
                    cancellationToken = this.proxy.DefaultCancelTokenFactory(httpRequestMessage);

            // Send actual request
            System.Net.Http.HttpResponseMessage responseMessage;
            // The no-token overload is used when neither the caller nor the factory supplied one.
            if (cancellationToken != null)
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait);
            }
            else
            {
                responseMessage = await this.proxy.Client.SendAsync(httpRequestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);
            }

            // Create response object
            var response = new Melvimex.Communication.Api.Resources.Specials.MessageDefinitions.MessageDefUuid.GetResponse();
            // Status and headers are copied as they are; error statuses are returned, not thrown.
            response.StatusCode = responseMessage.StatusCode;
            response.RawContent = responseMessage.Content;
            response.RawHeaders = responseMessage.Headers;
            response.ReasonPhrase = responseMessage.ReasonPhrase;
            // The caller owns the returned raw content; reading Content or ContentOK deserializes
            // it.
            return response;
        }

        #endregion // Resource functions
    }
}
