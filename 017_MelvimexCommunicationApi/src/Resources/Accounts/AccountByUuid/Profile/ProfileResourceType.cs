using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Profile
{
	/// <summary>
	/// Client for the profile of one account. It holds no state of its own, and every call reads
	/// the token, the client and the settings from the shared proxy at the time of the call.
	/// </summary>
	public class ProfileResourceType
	{
		private readonly ApiClient proxy;

		public Picture.PictureResourceType Picture { get; private set; }

		/// <summary>
		/// Created only by the parent resource. The picture sub-resource gets the same proxy, so
		/// both always use the same token and HttpClient.
		/// </summary>
		internal ProfileResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			Picture = new Picture.PictureResourceType(proxy);
		}

		/// <summary>
		/// This is only a template for callers. The methods build their own path from a literal
		/// copy of it, so changing this value does not change any request.
		/// </summary>
		public string Url
		{
			get
			{
				return "accounts/{account_uuid}/profile";
			}
		}

		/// <summary>
		/// Get the profile
		/// </summary>
		/// <param name="accountUuid">
		/// Account uuid
		/// </param>
		/// <exception cref="System.Net.WebException">
		/// A network error occurred.
		/// </exception>
		/// <exception cref="System.OperationCanceledException">
		/// The association operation was canceled. This exception is thrown as a way to cancel an operation; and
		/// depending on the context, it may or may not indicate a problem. Network inconsistencies can also
		/// cause this exception to be thrown.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// Something is missing from the request, for example OAuth access token.
		/// </exception>
		/// <exception cref="System.TimeoutException">
		/// Operation timed out.
		/// </exception>
		public virtual async Task<GetResponse> Get(string accountUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			string path = "accounts/{account_uuid}/profile";
			// A null, empty or whitespace uuid throws before any request is built. Without this
			// check the placeholder would be left in, or the path would collapse to
			// accounts//profile.
			if (string.IsNullOrWhiteSpace(accountUuid == null ? null : accountUuid.ToString()))
			{
				throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}
			// The uuid is inserted without URL encoding. A value holding '/' or '?' would change
			// which resource is addressed.
			path = path.Replace("{account_uuid}", accountUuid.ToString());
			// The path is relative, so it resolves against the base address of proxy.Client. If no
			// base address is set, sending fails.
			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), path);

			// The token is checked after the uuid. A call with both a bad uuid and a missing token
			// therefore reports the ArgumentException first.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			if (additionalHeaders != null)
			{
				// Headers.Add throws when a key is a content header such as Content-Type, or when
				// it repeats a single-valued header that is already set. For example, passing
				// Authorization again adds a second value beside the bearer token.
				foreach (var header in additionalHeaders)
				{
					requestMessage.Headers.Add(header.Key, header.Value);
				}
			}
			// An explicit token, even CancellationToken.None, takes precedence. The factory only
			// runs when the caller passes no token at all, and it receives the finished request.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
			}
			// The response is not checked for success. Status codes 4xx and 5xx come back as a
			// normal result rather than throwing.
			var responseMessage = cancellationToken.HasValue ? await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			// The content is handed over undisposed. With ResponseHeadersRead the stream is still
			// open, and the caller owns it.
			return new GetResponse()
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase,
			};
		}

		/// <summary>
		/// Edit firstname, lastname and phone number from profile
		/// </summary>
		/// <param name="accountUuid">
		/// Account uuid
		/// </param>
		/// <exception cref="System.Net.WebException">
		/// A network error occurred.
		/// </exception>
		/// <exception cref="System.OperationCanceledException">
		/// The association operation was canceled. This exception is thrown as a way to cancel an operation; and
		/// depending on the context, it may or may not indicate a problem. Network inconsistencies can also
		/// cause this exception to be thrown.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// Something is missing from the request, for example OAuth access token.
		/// </exception>
		/// <exception cref="System.TimeoutException">
		/// Operation timed out.
		/// </exception>
		public virtual async Task<PatchResponse> Patch(string accountUuid, PatchRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			string path = "accounts/{account_uuid}/profile";
			if (string.IsNullOrWhiteSpace(accountUuid == null ? null : accountUuid.ToString()))
			{
				throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}
			path = path.Replace("{account_uuid}", accountUuid.ToString());
			var requestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), path);

			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			if (additionalHeaders != null)
			{
				foreach (var header in additionalHeaders)
				{
					requestMessage.Headers.Add(header.Key, header.Value);
				}
			}
			// Validation only reports problems. It runs only when a handler is set, and the
			// request is sent even if validation fails. A null body throws NullReferenceException
			// here when a handler is set, and otherwise passes on to serialization.
			if (proxy.OnValidationError != null && !contentBody.Validate())
			{
				proxy.OnValidationError.Invoke(contentBody);
			}

			// The body is serialized to JSON by the default formatter, so its JsonProperty names
			// and null handling decide the wire format.
			requestMessage.Content = new ObjectContent(typeof(PatchRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
			}
			var responseMessage = cancellationToken.HasValue ? await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			return new PatchResponse()
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase,
			};
		}
	}
}
