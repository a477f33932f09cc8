using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Keys.Recovery.Inaccessibles
{
	/// <summary>
	/// Body of a 200 reply listing inaccessible items.
	/// </summary>
	public class GetOKContent : Base.ResponseContent
	{
		/// <summary>
		/// Gets or sets Inaccessibles.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("inaccessibles")]
		public System.Collections.Generic.ICollection<Models.EntityInaccessible> Inaccessibles { get; set; }
		/// <summary>
		/// Arguments allow any length and a null list, so an empty or absent inaccessibles field
		/// passes.
		/// </summary>
		public static Base.ValidatorArray Inaccessibles_Validator = new Base.ValidatorArray(null, null, false, false);
		public bool Validate()
		{
			return Inaccessibles_Validator.Validate(Inaccessibles);
		}
	}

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
				if (this._typedContent != null)
				{
					return this._typedContent;
				}
				switch (this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK:
						// Blocks the calling thread until the body is parsed; called on a UI
						// context it depends on ConfigureAwait(false) inside to avoid deadlock.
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
	/// Body returned with 404 when recovery fails; Reason is read through a tolerant enum
	/// converter, so an unknown value does not throw.
	/// </summary>
	public class PostNotFoundContent : Base.ResponseContent
	{
		/// <summary>
		/// Gets or sets reason.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("reason"),
		JsonConverter(typeof(Api.Base.TolerantStringEnumConverter))]
		public string Reason { get; set; }
		public static Base.ValidatorString Reason_Validator = new Base.ValidatorString(null, null, null, false);
		public bool Validate()
		{
			return Reason_Validator.Validate(Reason);
		}
	}
	public class PostOKContent : Base.ResponseContent
	{
		/// <summary>
		/// Gets or sets recovered.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("recovered")]
		public long Recovered { get; set; }
		/// <summary>
		/// Recovered is a non-nullable long, so a missing field deserializes to zero and zero
		/// cannot be told apart from an absent count.
		/// </summary>
		public static Base.ValidatorNumber Recovered_Validator = new Base.ValidatorNumber(null, null, false, null, false, false);
		/// <summary>
		/// Gets or sets details.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("details", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public Models.RecoveryResultDetails Details { get; set; }
		public static Base.ValidatorBase Details_Validator = new Base.ValidatorBase(true);
		public bool Validate()
		{
			// Only Recovered is checked; Details is not part of the result even though its
			// validator forbids null.
			return Recovered_Validator.Validate(Recovered);
		}
	}

	/// <summary>
	/// Both fields are dropped from the JSON when null rather than sent as null.
	/// </summary>
	public class PostRequestParameter
	{
		/// <summary>
		/// Gets or sets recoveryCode.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("recoveryCode", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string RecoveryCode { get; set; }
		/// <summary>
		/// RecoveryCode must be at least one character and non-null; OldPassword additionally caps
		/// at 72 characters.
		/// </summary>
		public static Base.ValidatorString RecoveryCode_Validator = new Base.ValidatorString(null, 1, null, true);
		/// <summary>
		/// Gets or sets oldPassword.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("oldPassword", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string OldPassword { get; set; }
		public static Base.ValidatorString OldPassword_Validator = new Base.ValidatorString(72, 1, null, true);
		public bool Validate()
		{
			// Always true, so the validation hook in Post never fires for this body and the length
			// rules above go unchecked here.
			return true;
		}
	}

	public class PostResponse : Base.Response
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
				if (this._typedContent != null)
				{
					return this._typedContent;
				}
				switch (this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK:
						// OK and NotFound each get their own type; ContentOK and ContentNotFound
						// tell them apart by the cast.
						this._typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
					case System.Net.HttpStatusCode.NotFound:
						this._typedContent = this.RawContent.ReadAsAsync<PostNotFoundContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
				return this._typedContent;
			}
		}
		/// <summary>
		/// Gets a strongly typed content object, or null if the operation returned a different type or status code.
		/// </summary>
		public virtual PostOKContent ContentOK => this.Content as PostOKContent;
		/// <summary>
		/// Gets a strongly typed content object, or null if the operation returned a different type or status code.
		/// </summary>
		public virtual PostNotFoundContent ContentNotFound => this.Content as PostNotFoundContent;
	}

	/// <summary>
	/// Extensions to the Resource Type class that allows invocation of resources ...
	/// </summary>
	public class InaccessiblesResourceType
	{
		private readonly ApiClient proxy;
		internal InaccessiblesResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		public string Url => "keys/recovery/inaccessibles";

		/// <summary>
		/// Returns the inaccessibles.
		/// </summary>
		public virtual async Task<GetResponse> Get(
			CancellationToken? cancellationToken = default,
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null
		)
		{
			// oAuth token is passed in header
			var url = this.Url;
			var request = new HttpRequestMessage(new HttpMethod("GET"), url);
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
		/// Recover inaccessible user with recovery code
		/// 
		/// The POST method can be used to actually recover an inaccessible user.
		/// </summary>
		public virtual async Task<PostResponse> Post(
			PostRequestParameter contentBody,
			CancellationToken? cancellationToken = default,
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null
		)
		{
			// oAuth token is passed in header
			var url = this.Url;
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
			
			// content is serialized according to the content type
			if (proxy.OnValidationError != null && !contentBody.Validate())
			{
				proxy.OnValidationError(contentBody);
			}
			// Serialized with a fresh JSON formatter each call, honouring the JsonProperty names
			// and null handling above.
			request.Content = new ObjectContent<PostRequestParameter>(contentBody, new JsonMediaTypeFormatter());
			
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
