/*
 * Builds and sends the authenticated HTTP calls for one message in a conversation, and exposes
 * that message's sub-resources. The constructor hands the same ApiClient to every sub-resource, so
 * all of them share its HttpClient, access token, cancellation factory and await setting. Get and
 * Delete follow the same order of steps. They fill the path placeholders, append optional query
 * parameters, attach the bearer token, add caller headers, pick a cancellation token and send. The
 * reply's status, body, headers and reason phrase are wrapped in a response object, and the body
 * is left for the caller to read.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById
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

    public class MessageByIdResourceType
    {
        #region Fields

        /// <summary>
        /// Shared client that supplies the HttpClient, the OAuth access token, the default
        /// cancellation token factory and the ConfigureAwait flag. It is read on every call, so
        /// changes made to it after construction apply to the next request.
        /// </summary>
        private readonly ApiClient proxy;

        #endregion Fields

        /// <summary>
        /// Sub-resources below this message path. Each is created once in the constructor with the
        /// same proxy, and the private setters keep callers from replacing them.
        /// </summary>
        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.DeliverResourceType Deliver { get; private set; }

        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Download.DownloadResourceType Download { get; private set; }

        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.LogsResourceType Logs { get; private set; }

        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration.ScheduledExpirationResourceType ScheduledExpiration { get; private set; }

        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.UnRevoke.UnRevokeResourceType UnRevoke { get; private set; }

        public Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.OpenedBy.OpenedByResourceType OpenedBy { get; private set; }

        #region Constructors

        internal MessageByIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Deliver = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Deliver.DeliverResourceType(proxy);
            this.Download = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Download.DownloadResourceType(proxy);
            this.Logs = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.Logs.LogsResourceType(proxy);
            this.ScheduledExpiration = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.ScheduledExpiration.ScheduledExpirationResourceType(proxy);
            this.UnRevoke = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.UnRevoke.UnRevokeResourceType(proxy);
            this.OpenedBy = new Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.OpenedBy.OpenedByResourceType(proxy);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the request URL
        /// </summary>
        public string Url => "conversations/{conversation_uuid}/messages/{message_id}";

        #endregion Properties

        /// <remarks>
        /// The Conversation will use OAuth.
        /// </remarks>
        /// <returns>Response object wrapper</returns>
        public virtual async Task<GetResponse> Get(string conversationUuid, long messageId, string token, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Relative path, so the shared HttpClient resolves it against its BaseAddress when the
            // request is sent.
            var url = "conversations/{conversation_uuid}/messages/{message_id}";

            // Replace formatting and encode var's
            if (string.IsNullOrWhiteSpace((conversationUuid)?.ToString()))
            {
                // This check runs before the access token check, so a blank conversation id throws
                // ArgumentException even when no token is set.
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }
            // The value is substituted as given, without URL encoding; for example,
            // conversationUuid "abc" and messageId 42 give conversations/abc/messages/42.
            url = url.Replace("{conversation_uuid}", conversationUuid.ToString());
            if (string.IsNullOrWhiteSpace((messageId).ToString()))
            {
                throw new ArgumentException("Uri parameter messageId cannot be null or empty!");
            }
            url = url.Replace("{message_id}", messageId.ToString());

            // append query string params in the url
            var queryString = string.Empty;
            // token is appended only when it is non-null and its string form is not blank.
            // queryString is still empty at this point, so no & is prefixed and the result is
            // either empty or token= followed by the URL-encoded value.
            queryString += string.IsNullOrWhiteSpace(token == null ? null : ApiClient.GetAsString(token)) ? "" : (queryString.Any() ? "&" : "") + "token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(token));
            // A ? is added only when a parameter was appended, so with a null token the URL stays
            // conversations/abc/messages/42.
            url += queryString.Any() ? "?" + queryString : "";

            var requestMessage = new HttpRequestMessage(new HttpMethod("GET" ) , url);

            // OAuth secured resource, set authentication header with token
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                // The token is taken from the shared client at call time, not when this object was
                // constructed.
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // Thrown after the URL is built but before anything is sent, so no request goes
                // out without an Authorization header.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Add additional headers and cookies
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    // These headers are added after Authorization. HttpRequestHeaders.Add rejects
                    // content headers such as Content-Type and throws on malformed values, and
                    // such an entry fails the call before sending.
                    requestMessage.Headers.Add(item.Key, item.Value);
                }
            }

            // A token passed by the caller always wins. The factory runs only when none was
            // passed, and only after the headers are set, so it receives the finished request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            // With ResponseContentRead the await completes after the whole body is buffered, while
            // ResponseHeadersRead returns once the headers arrive and leaves RawContent to stream.
            // A non-success status code does not throw here.
            var response = cancellationToken.HasValue ?
                await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait) :
                await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);

            // The body is not parsed here; GetResponse.Content deserializes it into GetOKContent
            // on first access, and only for 200 OK.
            return new GetResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
        }

        /// <param name="conversationUuid">
        /// The UUID of the conversation
        /// </param>
        /// <param name="messageId">
        /// Message ID
        /// </param>
        /// <remarks>
        /// The Conversation will use OAuth.
        /// </remarks>
        /// <returns>Response object wrapper</returns>
        public virtual async Task<DeleteResponse> Delete(string conversationUuid, long messageId, EAction? action, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Same flow as Get, with action as the only optional query parameter.
            var url = "conversations/{conversation_uuid}/messages/{message_id}";

            // Replace formatting and encode var's
            if (string.IsNullOrWhiteSpace((conversationUuid)?.ToString()))
            {
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }
            url = url.Replace("{conversation_uuid}", conversationUuid.ToString());
            if (string.IsNullOrWhiteSpace((messageId).ToString()))
            {
                throw new ArgumentException("Uri parameter messageId cannot be null or empty!");
            }
            url = url.Replace("{message_id}", messageId.ToString());

            // append query string params in the url
            var queryString = string.Empty;
            // action is sent only when it has a value, giving ?action= followed by its URL-encoded
            // string form; a null action leaves the URL without a query string.
            queryString += string.IsNullOrWhiteSpace(!action.HasValue ? null : ApiClient.GetAsString(action)) ? "" : (queryString.Any() ? "&" : "") + "action=" + HttpUtility.UrlEncode(ApiClient.GetAsString(action));
            url += queryString.Any() ? "?" + queryString : "";

            var requestMessage = new HttpRequestMessage(new HttpMethod("DELETE" ) , url);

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

            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            var response = cancellationToken.HasValue ?
                await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait) :
                await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);

            // DeleteResponse defines no typed content, so callers read StatusCode or RawContent
            // directly.
            return new DeleteResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
        }
    }
}
