using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Keys.AdoptShareKey
{
	/// <summary>
	/// Unlike other bodies, a null ShareToken is written as JSON null because no NullValueHandling
	/// is set.
	/// </summary>
	public class PostRequestParameter
	{
		/// <summary>
		/// Gets or sets shareToken.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("shareToken")]
		public string ShareToken { get; set; }
		/// <summary>
		/// Accepts either three dot-separated base64url-style segments starting with eyJ, or Z
		/// followed by three dotted numbers and a final segment; null also passes.
		/// </summary>
		public static Base.ValidatorString ShareToken_Validator = new Base.ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", false);
		public bool Validate()
		{
			return ShareToken_Validator.Validate(ShareToken);
		}
	}

	/// <summary>
	/// The adopt POST exposes no typed content; only status and raw body are available.
	/// </summary>
	public class PostResponse : Base.Response
	{
	}

	public class PutOKContent : Base.ResponseContent
	{
		/// <summary>
		/// Gets or sets isAdoptable.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("isAdoptable")]
		public bool IsAdoptable { get; set; }
		/// <summary>
		/// IsAdoptable is a plain bool, so an absent field reads as false.
		/// </summary>
		public static Base.ValidatorBase IsAdoptable_Validator = new Base.ValidatorBase(false);
		/// <summary>
		/// Gets or sets canBeAdoptedBy.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("canBeAdoptedBy", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string CanBeAdoptedBy { get; set; }
		/// <summary>
		/// Limits the address to 255 characters in a local@domain form allowing Unicode letters,
		/// but Validate never applies it.
		/// </summary>
		public static Base.ValidatorString CanBeAdoptedBy_Validator = new Base.ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
		/// <summary>
		/// Stores additional properties not defined in the schema.
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute()]
		public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }
		/// <summary>
		/// Json.NET fills this private store with unknown fields; the public copy is kept separate
		/// so it stays out of normal serialization.
		/// </summary>
		[Newtonsoft.Json.JsonExtensionData()]
		private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }
		[System.Runtime.Serialization.OnDeserializedAttribute()]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			if (this._additionalProperties != null)
			{
				// Copied into a new dictionary so later edits by callers do not alter the
				// deserializer's store.
				this.AdditionalProperties = this._additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}
		[System.Runtime.Serialization.OnSerializingAttribute()]
		private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
		{
			if (this.AdditionalProperties != null)
			{
				// Copies the public map back before writing so edited extra fields are emitted
				// again; a null map leaves the previous store in place.
				this._additionalProperties = this.AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}
		public bool Validate()
		{
			return IsAdoptable_Validator.Validate(IsAdoptable);
		}
	}

	/// <summary>
	/// Same token rules as the POST body; PUT returns whether the key can be adopted and by whom.
	/// </summary>
	public class PutRequestParameter
	{
		/// <summary>
		/// Gets or sets shareToken.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("shareToken")]
		public string ShareToken { get; set; }
		public static Base.ValidatorString ShareToken_Validator = new Base.ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", false);
		public bool Validate()
		{
			return ShareToken_Validator.Validate(ShareToken);
		}
	}

	public class PutResponse : Base.Response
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
						// Only a 200 is typed; other statuses return null from Content and
						// ContentOK.
						this._typedContent = this.RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
				return this._typedContent;
			}
		}
		/// <summary>
		/// Gets a strongly typed content object, or null if the operation returned a different type or status code.
		/// </summary>
		public virtual PutOKContent ContentOK => this.Content as PutOKContent;
	}

	/// <summary>
	/// Extensions to the Resource Type class that allows invocation of resources ...
	/// </summary>
	public class AdoptShareKeyResourceType
	{
		private readonly ApiClient proxy;
		internal AdoptShareKeyResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}
		public string Url => "keys/adopt_share_key";

		/// <summary>
		/// Adopt key
		/// 
		/// The POST method can be used to adopt the share key that resulted from shamir key pair generation.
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

		/// <summary>
		/// Adopt key
		/// 
		/// The PUT method can be used to adopt the share key that resulted from shamir key pair generation.
		/// </summary>
		public virtual async Task<PutResponse> Put(
			PutRequestParameter contentBody,
			CancellationToken? cancellationToken = default,
			HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
			Dictionary<string, string> additionalHeaders = null
		)
		{
			// oAuth token is passed in header
			var url = this.Url;
			var request = new HttpRequestMessage(new HttpMethod("PUT"), url);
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
			request.Content = new ObjectContent<PutRequestParameter>(contentBody, new JsonMediaTypeFormatter());
			
			// get the cancel token if needed
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) {
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			
			// invoke the request
			var apiResponse = cancellationToken.HasValue ?
			await this.proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) :
			await this.proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			
			var wrappedResponse = new PutResponse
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
