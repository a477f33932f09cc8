using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Profile.Picture
{
	/// <summary>
	/// Client for the profile picture of one account. The picture is sent as raw bytes rather than
	/// JSON.
	/// </summary>
	public class PictureResourceType
	{
		private readonly ApiClient proxy;

		internal PictureResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url
		{
			get
			{
				return "accounts/{account_uuid}/profile/picture";
			}
		}

		/// <summary>
		/// Upload a profile picture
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
		public virtual async Task<PostResponse> Post(string accountUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			string path = "accounts/{account_uuid}/profile/picture";
			if (string.IsNullOrWhiteSpace(accountUuid == null ? null : accountUuid.ToString()))
			{
				throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}
			path = path.Replace("{account_uuid}", accountUuid.ToString());
			var requestMessage = new HttpRequestMessage(new HttpMethod("POST"), path);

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
			// The stream is not validated, and a null body or a null DataStream throws here. The
			// stream is read from its current position, so the caller must rewind it and keep it
			// open until the send completes.
			requestMessage.Content = new System.Net.Http.StreamContent(contentBody.DataStream);
			// When this is null, the length is computed from the stream if it can seek, or the
			// body is sent chunked. A value that does not match the bytes actually sent makes the
			// send fail.
			requestMessage.Content.Headers.ContentLength = contentBody.ContentLength;
			// The content type is always octet-stream, whatever the image format is.
			requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
			}
			var responseMessage = cancellationToken.HasValue ? await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			return new PostResponse()
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase,
			};
		}

		/// <summary>
		/// Delete a profile picture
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
		public virtual async Task<DeleteResponse> Delete(string accountUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			string path = "accounts/{account_uuid}/profile/picture";
			if (string.IsNullOrWhiteSpace(accountUuid == null ? null : accountUuid.ToString()))
			{
				throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}
			path = path.Replace("{account_uuid}", accountUuid.ToString());
			var requestMessage = new HttpRequestMessage(new HttpMethod("DELETE"), path);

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
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(requestMessage);
			}
			var responseMessage = cancellationToken.HasValue ? await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			return new DeleteResponse()
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase,
			};
		}
	}
}
