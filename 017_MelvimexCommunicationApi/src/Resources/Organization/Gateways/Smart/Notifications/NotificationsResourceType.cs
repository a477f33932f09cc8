/*
 * Reads and writes the smart gateway notification settings through the shared ApiClient. Get and
 * Post follow the same order: build a message for the relative path, require and attach the bearer
 * token, add caller headers, validate the body (Post only), choose a cancellation token, send, and
 * wrap the reply. A non-success status does not throw; it comes back in StatusCode for the caller
 * to check.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
namespace Melvimex.Communication.Api.Resources.Organization.Gateways.Smart.Notifications {
public class NotificationsResourceType {
	private readonly ApiClient proxy;
	internal NotificationsResourceType(ApiClient proxy) { this.proxy = proxy; }
	public String Url { get { return "organization/gateways/smart/notifications" ; }}
	/// <summary>
	/// The path literal duplicates Url, so the two must change together. ResponseContentRead
	/// buffers the body before the await completes.
	/// </summary>
	public virtual async Task<GetResponse> Get (CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
		var url = "organization/gateways/smart/notifications";
		var message = new HttpRequestMessage(new HttpMethod("GET"), url);

		// Checked before anything is sent: a null or empty token throws InvalidOperationException,
		// so no request leaves without Authorization.
		if (string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
			throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
		} else {
			message.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
		}
		// Caller headers are added after Authorization. A content header such as Content-Type, or
		// a second Authorization value, makes Headers.Add throw.
		if (additionalHeaders != null) {
			foreach(var kvp in additionalHeaders) {
				message.Headers.Add(kvp.Key, kvp.Value);
			}
		}

		// A caller-supplied token always wins; the factory is asked only when none was passed, and
		// it receives the fully built message.
		if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) {
			cancellationToken = proxy.DefaultCancelTokenFactory(message);
		}

		HttpResponseMessage responseMessage;
		if (cancellationToken != null) {
			responseMessage = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait (proxy.ConfigAwait);
		} else {
			responseMessage = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait (proxy.ConfigAwait);
		}

		return new GetResponse () {
			StatusCode = responseMessage.StatusCode,
			RawContent = responseMessage.Content,
			RawHeaders = responseMessage.Headers,
			ReasonPhrase = responseMessage.ReasonPhrase
		};
	}

	/// <summary>
	/// Same flow as Get, except that contentBody is serialized to JSON by a new
	/// JsonMediaTypeFormatter and sent as the body.
	/// </summary>
	public virtual async Task<PostResponse> Post (PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
		var url = "organization/gateways/smart/notifications";
		var message = new HttpRequestMessage(new HttpMethod("POST"), url);

		if (string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
			throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
		} else {
			message.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
		}
		if (additionalHeaders != null) {
			foreach(var kvp in additionalHeaders) {
				message.Headers.Add(kvp.Key, kvp.Value);
			}
		}
		// Validation runs only when an OnValidationError handler is set. A failing body is
		// reported to the handler but still sent, unless the handler throws.
		if (proxy.OnValidationError != null) {
			if (!contentBody.Validate()) {
				proxy.OnValidationError(contentBody);
			}
		}
			// The body is attached before the factory runs, so a token factory sees the complete
			// message.
			message.Content = new ObjectContent(typeof (PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

		if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) {
			cancellationToken = proxy.DefaultCancelTokenFactory(message);
		}

		HttpResponseMessage responseMessage;
		if (cancellationToken != null) {
			responseMessage = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait (proxy.ConfigAwait);
		} else {
			responseMessage = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait (proxy.ConfigAwait);
		}

		return new PostResponse () {
			StatusCode = responseMessage.StatusCode,
			RawContent = responseMessage.Content,
			RawHeaders = responseMessage.Headers,
			ReasonPhrase = responseMessage.ReasonPhrase
		};
	}
}}
