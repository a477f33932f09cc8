/*
 * Sends GET and POST requests for signup/invite through the ApiClient given to the constructor.
 * Both methods take the same path: build a relative URL, add a Bearer header when the client has
 * an access token, and copy the caller's headers. They then choose a cancellation token, send
 * through proxy.Client, and copy status, content, headers and reason phrase into a response
 * object. Neither method reads the body or throws on a non-success status; callers inspect
 * StatusCode or the typed Content.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.Invite
{
    public partial class InviteResourceType
    {
        private readonly ApiClient proxy;

        internal InviteResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url { get { return "signup/invite"; } }

        public virtual async Task<GetResponse> Get(string token, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_queryString = string.Empty;
            // The token reaches the query only when it is non-null and GetAsString of it is not
            // blank. For example, token "a b" yields signup/invite?token=a+b, because
            // HttpUtility.UrlEncode turns a space into '+'. A null token sends plain
            // signup/invite.
            url_queryString += string.IsNullOrWhiteSpace(token == null ? null : ApiClient.GetAsString(token))
                ? "" : ((url_queryString.Any() ? "&" : "") + "token=" + System.Web.HttpUtility.UrlEncode(ApiClient.GetAsString(token)));

            var url_ = "signup/invite";
            url_ += url_queryString.Any() ? "?" + url_queryString : "";

            var request_ = new HttpRequestMessage(new HttpMethod("GET"), url_);
            // Unlike the join POST, a missing access token does not throw here; the request simply
            // goes without Authorization.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            var response_ = default(HttpResponseMessage);

            if (additionalHeaders != null)
            {
                foreach (var item_ in additionalHeaders)
                {
                    // Headers.Add throws for a header that belongs on content, such as
                    // Content-Type, so such names cannot be passed through additionalHeaders.
                    request_.Headers.Add(item_.Key, item_.Value);
                }
            }

            // An explicit cancellation token always wins. The client's factory is asked only when
            // none was passed, and it receives the request with all headers already added.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request_);
            }
            if (cancellationToken != null)
            {
                response_ = await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response_ = await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            return new GetResponse()
            {
                StatusCode = response_.StatusCode,
                RawContent = response_.Content,
                RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
            };
        }

        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "signup/invite";
            var request_ = new HttpRequestMessage(new HttpMethod("POST"), url_);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            var response_ = default(HttpResponseMessage);

            if (additionalHeaders != null)
            {
                foreach (var item_ in additionalHeaders)
                {
                    request_.Headers.Add(item_.Key, item_.Value);
                }
            }

            // Validation runs only when OnValidationError is set. A body that fails is reported to
            // the handler but is still serialized and sent.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            request_.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // The factory is consulted after Content is assigned, so it can see the body as well
            // as the headers.
            if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(request_);
            }
            if (cancellationToken != null)
            {
                response_ = await proxy.Client.SendAsync(request_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response_ = await proxy.Client.SendAsync(request_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            return new PostResponse()
            {
                StatusCode = response_.StatusCode,
                RawContent = response_.Content,
                RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
            };
        }

    }
}
