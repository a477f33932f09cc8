using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Keys.Recovery
{
	/// <summary>
	/// Body of a 200 reply to the reminder query; LastSent stays null when the server omits the
	/// field.
	/// </summary>
	public class GetOKContent : Base.ResponseContent
	{
		/// <summary>
		/// Gets or sets Last Sent.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("lastSent", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public DateTimeOffset? LastSent { get; set; }
		/// <summary>
		/// The validator is declared but Validate below never consults it, so a missing lastSent
		/// still counts as valid.
		/// </summary>
		public static Base.ValidatorBase LastSent_Validator = new Base.ValidatorBase(true);
		public bool Validate()
		{
			return true;
		}
	}

	/// <summary>
	/// Wraps the reminder query reply; only a 200 status produces typed content.
	/// </summary>
	public class GetResponse : Base.Response
	{
		private Base.ResponseContent _typedContent;
		/// <inheritdoc />
		/// <remarks>
		/// This property will return a typed content object based on the response status code,
		///
		/// you might want to check the  <see cref="Response.IsSuccess" /> result first, to
		/// make sure the content is of the type you expect.
		///
		/// For non-success codes, you could also access the raw content using  <see cref="Response.RawContent" />
		/// </remarks>
		public override Base.ResponseContent Content
		{
			get
			{
				// A null cache also covers non-OK codes, so for those every access re-enters the
				// switch and still yields null.
				if (this._typedContent != null)
				{
					return this._typedContent;
				}
				switch (this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK:
						// Reads the body synchronously on first access and caches it; later reads
						// return the cached object and never touch RawContent again.
						this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
				return this._typedContent;
			}
		}
		/// <summary>
		/// Gets a strongly typed content object, or null if the operation returned a different type or status code.
		/// </summary>
		public virtual GetOKContent ContentOK => this.Content as GetOKContent;
	}

	/// <summary>
	/// Has no typed content, so callers go by StatusCode and RawContent alone.
	/// </summary>
	public class PostResponse : Base.Response
	{
	}

	/// <summary>
	/// Extensions to the Resource Type class that allows invocation of resources ...
	/// </summary>
	public class RecoveryResourceType
	{
		private readonly ApiClient proxy;
		public Melvimex.Communication.Api.Resources.Keys.Recovery.Inaccessibles.InaccessiblesResourceType Inaccessibles { get; private set; }
		/// <summary>
		/// Every child resource shares the same client, so token, headers defaults and cancel
		/// factory stay consistent across them.
		/// </summary>
		internal RecoveryResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.Inaccessibles = new Melvimex.Communication.Api.Resources.Keys.Recovery.Inaccessibles.InaccessiblesResourceType(proxy);
		}
		public string Url => "keys/recovery";

		/// <summary>
		/// Return information about last send reminder
		/// </summary>
		public virtual async Task<GetResponse> Get(
			CancellationToken? cancellationToken = default,
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null
		)
		{
			// oAuth token is passed in header
			var url = this.Url;
			// The URL is relative, so the client's base address must be set for the request to
			// resolve.
			var request = new HttpRequestMessage(new HttpMethod("GET"), url);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else {
				// Thrown before anything is sent, so a missing token never reaches the server as
				// an anonymous call.
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			
			// add additional headers
			if (additionalHeaders != null)
			{
				foreach (var additionalHeader in additionalHeaders) {
					// Headers.Add throws for a name already present or for content headers, so
					// callers must not repeat Authorization here.
					request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
				}
			}
			
			// get the cancel token if needed
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) {
				// Runs after all headers are set, so the factory sees the finished request; an
				// explicit token always wins over it.
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			
			// invoke the request
			var apiResponse = cancellationToken.HasValue ?
			await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
			await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			var wrappedResponse = new GetResponse
			{
				StatusCode = apiResponse.StatusCode,
				RawContent = apiResponse.Content,
				RawHeaders = apiResponse.Headers,
				ReasonPhrase = apiResponse.ReasonPhrase
			};

			return wrappedResponse;
		}

		/// <summary>
		/// Sending reminder
		/// 
		/// The POST method can be used to send a reminder to the owner's e-mail address
		/// that contains their recovery file
		/// </summary>
		public virtual async Task<PostResponse> Post(
			CancellationToken? cancellationToken = default,
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null
		)
		{
			// oAuth token is passed in header
			var url = this.Url;
			// The reminder request carries no body; the server decides where the recovery file is
			// mailed.
			var request = new HttpRequestMessage(new HttpMethod("POST"), url);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else {
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			
			// add additional headers
			if (additionalHeaders != null)
			{
				foreach (var additionalHeader in additionalHeaders) {
					request.Headers.Add(additionalHeader.Key, additionalHeader.Value);
				}
			}
			
			// get the cancel token if needed
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) {
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			
			// invoke the request
			var apiResponse = cancellationToken.HasValue ?
			await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
			await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			var wrappedResponse = new PostResponse
			{
				StatusCode = apiResponse.StatusCode,
				RawContent = apiResponse.Content,
				RawHeaders = apiResponse.Headers,
				ReasonPhrase = apiResponse.ReasonPhrase
			};

			return wrappedResponse;
		}
	}
}
