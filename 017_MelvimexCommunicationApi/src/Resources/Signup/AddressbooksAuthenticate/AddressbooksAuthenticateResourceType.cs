/*
 * Sends the OAuth-secured POST that hands a signup addressbook token to the server. Post builds
 * the request from the shared ApiClient in a fixed order: bearer header, caller headers, optional
 * validation callback, JSON body, then a cancellation token. It returns the raw status, headers
 * and body in a PostResponse and does not check the status.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Net.Http.Formatting;
using Task = System.Threading.Tasks.Task;

namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksAuthenticate
{
  /// <summary>
  /// The 'AddressbooksAuthenticateResourceType' resource
  /// </summary>
  public class AddressbooksAuthenticateResourceType
    {
        /// <summary>
        /// Shared ApiClient that supplies the HTTP client, access token, callbacks and await
        /// setting. Post reads these values on each call.
        /// </summary>
        private readonly ApiClient proxy;

        internal AddressbooksAuthenticateResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
 
        /// <summary>
        /// The url of this resource type.
        /// </summary>
        public string Url
        {
            get { return "signup/addressbooks/authenticate"; }
        }

        /// <summary>
        /// Authenticate the signup addressbook token
        /// </summary>

        public virtual async System.Threading.Tasks.Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = default(CancellationToken?), 
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            System.Collections.Generic.Dictionary<string, string> additionalHeaders = default(System.Collections.Generic.Dictionary<string, string>)
        )
        {
            string uri_ = "signup/addressbooks/authenticate";
            var message_ = new HttpRequestMessage(new HttpMethod("POST"), uri_);

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                message_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // These headers go on the request and not on its content, so HttpRequestHeaders
            // rejects content headers such as Content-Type.
            if (additionalHeaders != null)
            {
                foreach (var entry in additionalHeaders)
                {
                    message_.Headers.Add(entry.Key, entry.Value);
                }
            }

            // Validation runs only when a handler is set, and the body is still sent after the
            // handler returns. A null contentBody throws here only in that case.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);

            message_.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            // A token passed by the caller is always used. The factory runs only when none was
            // passed, and it receives the finished message.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message_);
            }

            var response_ = cancellationToken.HasValue
                ? (await proxy.Client.SendAsync(message_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait))
                : (await proxy.Client.SendAsync(message_, completionOption).ConfigureAwait(proxy.ConfigAwait));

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
