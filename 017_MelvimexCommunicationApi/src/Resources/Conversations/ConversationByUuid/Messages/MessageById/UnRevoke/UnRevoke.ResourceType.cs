/*
 * Sends a bodyless POST to the un_revoke path of one message in a conversation, using the shared
 * ApiClient for its HttpClient, OAuth token, cancellation default and await setting. The call
 * fills the two path placeholders, attaches the bearer token and caller headers, sends with no
 * query string, and returns status, raw body, headers and reason phrase unparsed.
 */
namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Messages.MessageById.UnRevoke
{
    #region Imports

    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Web;
    using System.Threading.Tasks;
    using System.Threading;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Models;

    #endregion Imports

    public class UnRevokeResourceType
    {
        #region Fields

        /// <summary>
        /// Shared client, read at call time for the access token, HttpClient and cancellation
        /// factory.
        /// </summary>
        private readonly ApiClient proxy;

        #endregion Fields

        #region Constructors

        internal UnRevokeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the request URL
        /// </summary>
        public string Url => "conversations/{conversation_uuid}/messages/{message_id}/un_revoke";

        #endregion Properties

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
        public virtual async Task<PostResponse> Post(string conversationUuid, long messageId, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            // Placeholders in this literal are replaced by plain string substitution below.
            var url = "conversations/{conversation_uuid}/messages/{message_id}/un_revoke";

            // Replace formatting and encode var's
            if (string.IsNullOrWhiteSpace((conversationUuid)?.ToString()))
            {
                throw new ArgumentException("Uri parameter conversationUuid cannot be null or empty!");
            }
            // For example, conversationUuid "abc" and messageId 7 give
            // conversations/abc/messages/7/un_revoke.
            url = url.Replace("{conversation_uuid}", conversationUuid.ToString());
            if (string.IsNullOrWhiteSpace((messageId).ToString()))
            {
                throw new ArgumentException("Uri parameter messageId cannot be null or empty!");
            }
            url = url.Replace("{message_id}", messageId.ToString());

            // No content is attached, so the POST carries no body and no Content-Type.
            var requestMessage = new HttpRequestMessage(new HttpMethod("POST" ) , url);

            // OAuth secured resource, set authentication header with token
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                // Raised only after the argument checks pass, so argument errors are reported
                // first.
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // Add additional headers and cookies
            if (additionalHeaders != null)
            {
                foreach (var item in additionalHeaders)
                {
                    // Content headers such as Content-Type are rejected by HttpRequestHeaders.Add
                    // and make the call throw before sending.
                    requestMessage.Headers.Add(item.Key, item.Value);
                }
            }

            // A caller-supplied token is used as is. Otherwise the factory, if set, receives the
            // fully built request.
            if (!cancellationToken.HasValue && this.proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = this.proxy.DefaultCancelTokenFactory(requestMessage);
            }

            var response = cancellationToken.HasValue ?
                await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(this.proxy.ConfigAwait) :
                await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(this.proxy.ConfigAwait);

            // PostResponse defines no typed content, so the outcome is read from StatusCode.
            return new PostResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase,
            };
        }
    }
}
