using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Delegates
{
	/// <summary>
	/// Client for listing and creating delegates of one account. Single delegates are reached
	/// through DelegateByUuid.
	/// </summary>
	public class DelegatesResourceType
	{
		private readonly ApiClient proxy;

		public DelegateByUuid.DelegateByUuidResourceType DelegateByUuid { get; private set; }

		internal DelegatesResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			DelegateByUuid = new DelegateByUuid.DelegateByUuidResourceType(proxy);
		}

		public string Url
		{
			get
			{
				return "accounts/{account_uuid}/delegates";
			}
		}

		/// <summary>
		/// Get the collection of account delegates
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
			// The GET and POST calls share this path and differ only in method and body.
			string path = "accounts/{account_uuid}/delegates";
			if (string.IsNullOrWhiteSpace(accountUuid == null ? null : accountUuid.ToString()))
			{
				throw new System.ArgumentException("Uri parameter accountUuid cannot be null or empty!");
			}
			path = path.Replace("{account_uuid}", accountUuid.ToString());
			var requestMessage = new HttpRequestMessage(new HttpMethod("GET"), path);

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
			// The list comes back as raw content. The caller must read it into GetOKContent.
			var responseMessage = cancellationToken.HasValue ? await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			return new GetResponse()
			{
				StatusCode = responseMessage.StatusCode,
				RawContent = responseMessage.Content,
				RawHeaders = responseMessage.Headers,
				ReasonPhrase = responseMessage.ReasonPhrase,
			};
		}

		/// <summary>
		/// Create a new delegate.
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
			string path = "accounts/{account_uuid}/delegates";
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
			// Only a registered handler sees validation failures, and the request is sent anyway.
			if (proxy.OnValidationError != null && !contentBody.Validate())
			{
				proxy.OnValidationError.Invoke(contentBody);
			}

			// Serialized with the declared type, so any subclass members beyond
			// PostRequestParameter are dropped.
			requestMessage.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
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
	}
}
