/*
 * Sends the signup/join POST through the ApiClient passed to the constructor. The call first
 * demands an access token. It then copies the caller's headers, optionally validates the body,
 * serializes it as JSON, picks a cancellation token and wraps the raw reply in a PostResponse
 * without reading its body.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Signup.Join
{
    public partial class JoinResourceType
    {
        private readonly ApiClient proxy;

        internal JoinResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url { get { return "signup/join"; } }

        public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
            var url_ = "signup/join";
            var request_ = new HttpRequestMessage(new HttpMethod("POST"), url_);
            // When OAuthAccessToken is null or empty, this throws InvalidOperationException before
            // any header, validation or send work, so nothing leaves without a Bearer header.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                request_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            } else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            var response_ = default(HttpResponseMessage);

            if (additionalHeaders != null)
            {
                foreach (var item_ in additionalHeaders)
                {
                    request_.Headers.Add(item_.Key, item_.Value);
                }
            }

            // A body failing Validate is passed to OnValidationError but is still sent. With no
            // handler set, the body is not validated at all.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            request_.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // The default factory is called only when no token was given, and after Content is
            // attached.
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
