/*
 * Lists the messages of one conversation through a GET on the conversation's messages path, and
 * exposes MessageById for calls on a single message, both built on the same ApiClient. Get turns
 * its optional paging and filter arguments into a query string, adds the bearer token and caller
 * headers, and sends. It then wraps the reply, and GetResponse can later deserialize a 200 body
 * into items, events and pagination.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages
{
    #region Imports

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Web;
    using System.Threading.Tasks;
    using System.Threading;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Models;

    #endregion Imports

    public class MessagesResourceType
    {
        #region Fields

        /// <summary>
        /// Shared with MessageById, so both use the same token, HttpClient and cancellation
        /// factory.
        /// </summary>
        private readonly ApiClient proxy;

        #endregion Fields

        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.MessageByIdResourceType MessageById { get; private set; }

        #region Constructors

        internal MessagesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.MessageById = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.MessageByIdResourceType(proxy);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the request URL
        /// </summary>
        public string Url => "conversations/{conversation_uuid}/messages";

        #endregion Properties

        /// <param name="conversationUuid">
        /// The UUID of the conversation
        /// </param>
        /// <remarks>
        /// The Conversation will use OAuth.
        /// </remarks>
        /// <returns>Response object wrapper</returns>
        public virtual async Task<GetResponse> Get(string conversationUuid, string start, EOrder? order, long? offset, long? limit, string token, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url = "conversations/{conversation_uuid}/messages";

            // Replace formatting and encode var's
            if (string.IsNullOrWhiteSpace((conversationUuid)?.ToString()))
            {
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }
            // Only the conversation UUID goes into the path, unencoded; every other argument goes
            // into the query string.
            url = url.Replace("{conversation_uuid}", conversationUuid.ToString());

            // append query string params in the url
            var queryString = string.Empty;
            // Parameters are appended in a fixed order (start, order, offset, limit, token), each
            // only if it is non-null and its string form is not blank, with & prefixed only when
            // something precedes it. For example, with start and limit set and the rest null, the
            // result is start=A&limit=B, where A and B are the URL-encoded values.
            queryString += string.IsNullOrWhiteSpace(start == null ? null : ApiClient.GetAsString(start)) ? "" : (queryString.Any() ? "&" : "") + "start=" + HttpUtility.UrlEncode(ApiClient.GetAsString(start));
            queryString += string.IsNullOrWhiteSpace(!order.HasValue ? null : ApiClient.GetAsString(order)) ? "" : (queryString.Any() ? "&" : "") + "order=" + HttpUtility.UrlEncode(ApiClient.GetAsString(order));
            // offset and limit are nullable, so null omits them; whether 0 is sent depends only on
            // its string form not being blank.
            queryString += string.IsNullOrWhiteSpace(!offset.HasValue ? null : ApiClient.GetAsString(offset)) ? "" : (queryString.Any() ? "&" : "") + "offset=" + HttpUtility.UrlEncode(ApiClient.GetAsString(offset));
            queryString += string.IsNullOrWhiteSpace(!limit.HasValue ? null : ApiClient.GetAsString(limit)) ? "" : (queryString.Any() ? "&" : "") + "limit=" + HttpUtility.UrlEncode(ApiClient.GetAsString(limit));
            queryString += string.IsNullOrWhiteSpace(token == null ? null : ApiClient.GetAsString(token)) ? "" : (queryString.Any() ? "&" : "") + "token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(token));
            // With no parameters set, the URL is just conversations/{uuid}/messages with no
            // trailing ?.
            url += queryString.Any() ? "?" + queryString : "";

            var requestMessage = new HttpRequestMessage(new HttpMethod("GET" ) , url);

            // OAuth secured resource, set authentication header with token
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Add additional headers and cookies
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    requestMessage.Headers.Add(item.Key, item.Value);
                }
            }

            // An explicit token comes first. Otherwise the factory, if any, receives the completed
            // request with all headers.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            // Non-success status codes do not throw; they reach the caller through StatusCode.
            var response = cancellationToken.HasValue ?
                await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait) :
                await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);

            // The body is left unread; GetResponse parses it on demand, and only for 200 OK.
            return new GetResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
        }
    }
}
