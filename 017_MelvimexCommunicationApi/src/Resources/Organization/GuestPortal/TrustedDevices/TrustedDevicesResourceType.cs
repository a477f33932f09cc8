/*
 * Reads and sets the guest portal trusted devices switch through the shared ApiClient. Get sends
 * no body, while Put sends a PutRequestParameter as JSON. Both attach the bearer token, add caller
 * headers, pick a cancellation token and return the reply wrapped but unchecked, so callers must
 * inspect StatusCode before using ContentOK.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
namespace Melvimex.Communication.Api.Resources.Organization.GuestPortal.TrustedDevices {
public class TrustedDevicesResourceType {
	private readonly ApiClient proxy;
	internal TrustedDevicesResourceType(ApiClient proxy) { this.proxy = proxy; }
	public String Url { get { return "organization/guest_portal/trusted_devices" ; }}
	/// <summary>
	/// Returns the reply for any status; only GetResponse.Content turns a 200 body into
	/// GetOKContent.
	/// </summary>
	public virtual async Task<GetResponse> Get (CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
		var url = "organization/guest_portal/trusted_devices";
		var message = new HttpRequestMessage(new HttpMethod("GET"), url);

		// A missing token stops the call here with InvalidOperationException, before any header is
		// added or anything is sent.
		if (string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
			throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
		} else {
			message.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
		}
		// Duplicating Authorization or passing a content header such as Content-Type here makes
		// Headers.Add throw, because these are request headers.
		if (additionalHeaders != null) {
			foreach(var kvp in additionalHeaders) {
				message.Headers.Add(kvp.Key, kvp.Value);
			}
		}

		// The factory is consulted only when the caller passed no token. If neither is present,
		// the send below uses the overload without a token.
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
	/// Same steps as Get, plus validation and a JSON body built from contentBody.
	/// </summary>
	public virtual async Task<PutResponse> Put (PutRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
		var url = "organization/guest_portal/trusted_devices";
		var message = new HttpRequestMessage(new HttpMethod("PUT"), url);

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
		// Skipped entirely when no handler is set. When one is set, a failed check calls it with
		// the body, and the request is still sent unless the handler throws.
		if (proxy.OnValidationError != null) {
			if (!contentBody.Validate()) {
				proxy.OnValidationError(contentBody);
			}
		}
			// Serialized with a fresh JsonMediaTypeFormatter, and done before the token factory
			// runs, so the factory sees the finished message.
			message.Content = new ObjectContent(typeof (PutRequestParameter), contentBody, new JsonMediaTypeFormatter());

		if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) {
			cancellationToken = proxy.DefaultCancelTokenFactory(message);
		}

		HttpResponseMessage responseMessage;
		if (cancellationToken != null) {
			responseMessage = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait (proxy.ConfigAwait);
		} else {
			responseMessage = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait (proxy.ConfigAwait);
		}

		return new PutResponse () {
			StatusCode = responseMessage.StatusCode,
			RawContent = responseMessage.Content,
			RawHeaders = responseMessage.Headers,
			ReasonPhrase = responseMessage.ReasonPhrase
		};
	}
}}
