/*
 * Uploads or removes the organization logo through the shared ApiClient. Post streams the caller's
 * DataStream as an application/octet-stream body with no JSON and no validation step, and Delete
 * sends no body at all. Both require a non-empty OAuthAccessToken, add caller headers, choose a
 * cancellation token, and return the reply whatever its status.
 */
using Melvimex.Communication.Api.Base;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
namespace Melvimex.Communication.Api.Resources.Organization.Logo {
public class LogoResourceType {
	private readonly ApiClient proxy;
	internal LogoResourceType(ApiClient proxy) { this.proxy = proxy; }
	public String Url { get { return "organization/logo" ; }}
	/// <summary>
	/// Neither contentBody nor its stream is checked here; a null contentBody throws
	/// NullReferenceException when DataStream is read.
	/// </summary>
	public virtual async Task<PostResponse> Post (PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
		var url = "organization/logo";
		var message = new HttpRequestMessage(new HttpMethod("POST"), url);

		// Throws InvalidOperationException before the stream is touched when no token is set, so
		// nothing is read from DataStream.
		if (string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
			throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
		} else {
			message.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
		}
		// Caller headers go on the request, not on the content, so a Content-Type passed here
		// makes Headers.Add throw.
		if (additionalHeaders != null) {
			foreach(var kvp in additionalHeaders) {
				message.Headers.Add(kvp.Key, kvp.Value);
			}
		}
			// StreamContent reads DataStream during the send, so the stream must sit at the first
			// byte to upload and stay open until the await completes. A null stream throws
			// ArgumentNullException.
			message.Content = new StreamContent(contentBody.DataStream);
			// The declared length comes from the caller as given and is not measured from the
			// stream.
			message.Content.Headers.ContentLength = contentBody.ContentLength;
			// The media type is fixed to application/octet-stream, whatever image format the
			// stream holds.
			message.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");

		// The factory runs only without a caller token, and it sees the message with the stream
		// content already attached.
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

	/// <summary>
	/// Mirrors Post without a body, and the path literal matches Url.
	/// </summary>
	public virtual async Task<DeleteResponse> Delete (CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null) {
		var url = "organization/logo";
		var message = new HttpRequestMessage(new HttpMethod("DELETE"), url);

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

		if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) {
			cancellationToken = proxy.DefaultCancelTokenFactory(message);
		}

		HttpResponseMessage responseMessage;
		if (cancellationToken != null) {
			responseMessage = await proxy.Client.SendAsync(message, completionOption, cancellationToken.Value).ConfigureAwait (proxy.ConfigAwait);
		} else {
			responseMessage = await proxy.Client.SendAsync(message, completionOption).ConfigureAwait (proxy.ConfigAwait);
		}

		return new DeleteResponse () {
			StatusCode = responseMessage.StatusCode,
			RawContent = responseMessage.Content,
			RawHeaders = responseMessage.Headers,
			ReasonPhrase = responseMessage.ReasonPhrase
		};
	}
}}
