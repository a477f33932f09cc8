/*
 * Reads, joins and leaves a signup addressbook identified by one path value, either a signup uuid
 * or a leave token. Get, Post and Delete all follow the same steps: reject a blank value, put it
 * into the path template, copy caller headers, pick a cancellation token and send through the
 * shared ApiClient. None of the three adds an Authorization header. Each returns the raw status,
 * headers and body without looking at the status.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Net.Http.Formatting;
using Task = System.Threading.Tasks.Task;
using Uri = System.Uri;
using UriKind = System.UriKind;
using Models = Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Signup.AddressbooksSignupUuidOrLeaveToken
{
  /// <summary>
  /// The 'AddressbooksSignupUuidOrLeaveTokenResourceType' resource
  /// </summary>
  public class AddressbooksSignupUuidOrLeaveTokenResourceType
    {
        /// <summary>
        /// Shared ApiClient that supplies the HTTP client, cancellation token factory, validation
        /// callback and await setting.
        /// </summary>
        private readonly ApiClient proxy;

        internal AddressbooksSignupUuidOrLeaveTokenResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
 
        /// <summary>
        /// The url of this resource type.
        /// </summary>
        public string Url
        {
            // Only a template. The methods below substitute the placeholder in their own copy of
            // the string and do not read this property.
            get { return "signup/addressbooks/{signup_uuid_or_leave_token}"; }
        }

        /// <summary>
        /// Get the valid signup addressbook info
        /// </summary>
        /// <param name="signupUuidOrLeaveToken">Signup uuid or leave token</param>

        public virtual async System.Threading.Tasks.Task<GetResponse> Get(
            string signupUuidOrLeaveToken,
            CancellationToken? cancellationToken = default(CancellationToken?), 
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            System.Collections.Generic.Dictionary<string, string> additionalHeaders = default(System.Collections.Generic.Dictionary<string, string>)
        )
        {
            var uri_ = "signup/addressbooks/{signup_uuid_or_leave_token}";
            // Null, empty and whitespace-only values all throw ArgumentException before a request
            // is built. ToString on a string returns the same text.
            if (string.IsNullOrWhiteSpace(signupUuidOrLeaveToken == null ? null : signupUuidOrLeaveToken.ToString()))
              throw new System.ArgumentException("Uri parameter signupUuidOrLeaveToken cannot be null or empty!");
            // The value is inserted as given, without escaping, so abc123 gives
            // signup/addressbooks/abc123.
            uri_ = uri_.Replace("{signup_uuid_or_leave_token}", signupUuidOrLeaveToken.ToString());

            var message_ = new HttpRequestMessage(new HttpMethod("GET"), uri_);

            // These headers go on the request itself, so HttpRequestHeaders rejects content
            // headers such as Content-Type.
            if (additionalHeaders != null)
            {
                foreach (var entry in additionalHeaders)
                {
                    message_.Headers.Add(entry.Key, entry.Value);
                }
            }

            // A token passed by the caller always wins. The factory runs only when none was
            // passed, and it sees the complete message.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message_);
            }

            // Awaiting with proxy.ConfigAwait decides whether the continuation resumes on the
            // caller's synchronization context.
            var response_ = cancellationToken.HasValue
                ? (await proxy.Client.SendAsync(message_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait))
                : (await proxy.Client.SendAsync(message_, completionOption).ConfigureAwait(proxy.ConfigAwait));

			// Only the response parts are copied. The body stays unread in RawContent until
			// GetResponse.Content deserializes it.
			return new GetResponse()
            {
				StatusCode = response_.StatusCode,
				RawContent = response_.Content,
				RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
			};
        }

        /// <summary>
        /// Register the user for the signup addressbook
        /// </summary>
        /// <param name="signupUuidOrLeaveToken">Signup uuid or leave token</param>

        public virtual async System.Threading.Tasks.Task<PostResponse> Post(
            string signupUuidOrLeaveToken,
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = default(CancellationToken?), 
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            System.Collections.Generic.Dictionary<string, string> additionalHeaders = default(System.Collections.Generic.Dictionary<string, string>)
        )
        {
            // Same blank check and substitution as Get. A rejected path value throws before the
            // body is validated or attached.
            var uri_ = "signup/addressbooks/{signup_uuid_or_leave_token}";
            if (string.IsNullOrWhiteSpace(signupUuidOrLeaveToken == null ? null : signupUuidOrLeaveToken.ToString()))
              throw new System.ArgumentException("Uri parameter signupUuidOrLeaveToken cannot be null or empty!");
            uri_ = uri_.Replace("{signup_uuid_or_leave_token}", signupUuidOrLeaveToken.ToString());

            var message_ = new HttpRequestMessage(new HttpMethod("POST"), uri_);

            if (additionalHeaders != null)
            {
                foreach (var entry in additionalHeaders)
                {
                    message_.Headers.Add(entry.Key, entry.Value);
                }
            }

            // The body is validated only when OnValidationError is set, and it is sent even when
            // the handler reports it invalid. A null contentBody throws here only when a handler
            // exists.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);

            // Serialized as JSON, using the key names from the JsonProperty attributes: email and
            // profile.
            message_.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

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

        /// <summary>
        /// Unregister the user for the signup addressbook
        /// </summary>
        /// <param name="signupUuidOrLeaveToken">Signup uuid or leave token</param>

        public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(
            string signupUuidOrLeaveToken,
            CancellationToken? cancellationToken = default(CancellationToken?), 
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            System.Collections.Generic.Dictionary<string, string> additionalHeaders = default(System.Collections.Generic.Dictionary<string, string>)
        )
        {
            // Same guard as Get: a whitespace-only value, such as a single space, throws
            // ArgumentException.
            var uri_ = "signup/addressbooks/{signup_uuid_or_leave_token}";
            if (string.IsNullOrWhiteSpace(signupUuidOrLeaveToken == null ? null : signupUuidOrLeaveToken.ToString()))
              throw new System.ArgumentException("Uri parameter signupUuidOrLeaveToken cannot be null or empty!");
            uri_ = uri_.Replace("{signup_uuid_or_leave_token}", signupUuidOrLeaveToken.ToString());

            // No body is attached to the DELETE.
            var message_ = new HttpRequestMessage(new HttpMethod("DELETE"), uri_);

            if (additionalHeaders != null)
            {
                foreach (var entry in additionalHeaders)
                {
                    message_.Headers.Add(entry.Key, entry.Value);
                }
            }

            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message_);
            }

            var response_ = cancellationToken.HasValue
                ? (await proxy.Client.SendAsync(message_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait))
                : (await proxy.Client.SendAsync(message_, completionOption).ConfigureAwait(proxy.ConfigAwait));

			// The body is returned unread in RawContent.
			return new DeleteResponse()
            {
				StatusCode = response_.StatusCode,
				RawContent = response_.Content,
				RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
			};
        }
  }
}
