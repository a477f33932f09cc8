using System;
using System.Net.Http;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Labels
{
	public class GetOKContent : ResponseContent
	{
		/// <summary>
		///	The list of user-defined labels and system-defined labels of the customer‘s label management system (LMS).
		/// </summary>
		public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

		/// <summary>
		///	The list of user-defined labels and system-defined labels of the customer‘s label management system (LMS).
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("items")]
		public ICollection<Label> @Items { get; set; }

		/// <returns>true if all properties conform to their validator</returns>
		public bool Validate()
		{
			// Only the collection itself is checked; the Label items inside are not validated
			// here.
			return ((ValidatorBase)Items_Validator).Validate(@Items);            
		}
	}

	public class GetResponse : Response
	{
		private ResponseContent _typedContent;

		/// <summary>
		/// Null whenever the status was not 200 or the body did not deserialize to this type.
		/// </summary>
		public virtual GetOKContent ContentOK
		{
			get { return Content as GetOKContent; }
		}

		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
				{
					return _typedContent;
				}

				var statusCode = StatusCode;
				switch (statusCode)
				{
					case HttpStatusCode.OK:
						// Reads and deserializes the body only on 200 and blocks until done. The
						// result is cached, so later reads do not touch the already consumed
						// stream. For any other status this stays null and ContentOK returns null.
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}

				return _typedContent;
			}
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Labels
{
	public class LabelsResourceType
	{
		private readonly ApiClient proxy;
		/// <summary>
		/// Operations related to a label.
		/// </summary>
		public Resources.Labels.LabelByUuid.LabelByUuidResourceType LabelByUuid { get; private set; }

		/// <summary>
		/// Every child resource shares this same ApiClient, so token and default settings changes
		/// apply to all of them.
		/// </summary>
		internal LabelsResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.LabelByUuid = new Resources.Labels.LabelByUuid.LabelByUuidResourceType(proxy);
		}

		public string Url { get { return "labels"; } }

		/// <summary>
		///	The list of user-defined labels and system-defined labels of the customer‘s label management system (LMS).
		/// </summary>
		public virtual async Task<GetResponse> Get(string special, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var urlPath = "labels";
			var queryParameters = string.Empty;

			// The special parameter is left out of the query when null, empty or whitespace, so
			// the URL stays "labels". When it is given it is URL-encoded, so "a b" becomes
			// "labels?special=a+b". The "&" check only matters once more parameters are appended
			// before this one.
			queryParameters += string.IsNullOrWhiteSpace(special == null ? string.Empty : ApiClient.GetAsString(special)) ? "" : (queryParameters.Any() ? "&" : "") + "special=" + HttpUtility.UrlEncode(ApiClient.GetAsString(special));

			urlPath += queryParameters.Any() ? "?" + queryParameters : "";

			var method = new HttpMethod("GET");

			var request = new HttpRequestMessage(method, urlPath);
			// The token is checked before anything is sent. Without it the call throws, and no
			// HTTP traffic happens.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			// Extra headers go on the request headers. Content headers such as Content-Type are
			// rejected there by HttpRequestHeaders.Add and throw.
			if(additionalHeaders != null)
				foreach (var header in additionalHeaders)
					request.Headers.Add(header.Key, header.Value);
			
			// A token passed in by the caller takes precedence. The factory is asked only when
			// none is given, and it receives the finished request.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;
			if(cancellationToken.HasValue)
			{
				// The response is not disposed here. Its Content is handed to the returned object
				// and read later through Content.
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			return new GetResponse
			       {
				       StatusCode = response.StatusCode,
				       RawContent = response.Content,
				       RawHeaders = response.Headers,
				       ReasonPhrase = response.ReasonPhrase
			       };
		}

		public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var urlPath = "labels";

			var method = new HttpMethod("POST");

			var request = new HttpRequestMessage(method, urlPath);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			// Extra headers go on the request headers. Content headers such as Content-Type throw
			// here; the JSON content type comes from the formatter instead.
			if(additionalHeaders != null)
				foreach (var header in additionalHeaders)
					request.Headers.Add(header.Key, header.Value);
			

			// Validation runs only when a handler is registered. The handler is only told about
			// the problem; once it returns, the request is still serialized and sent.
			if (proxy.OnValidationError != null)
			{
				if (!contentBody.Validate())
				{
					proxy.OnValidationError(contentBody);
				}
			}
			request.Content = new ObjectContent(typeof (PostRequestParameter), contentBody, new global::System.Net.Http.Formatting.JsonMediaTypeFormatter());
			
			// The factory runs after the body is attached, so it sees the complete request. A
			// token passed in by the caller always takes precedence over the factory.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;
			if(cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			return new PostResponse
			       {
				       StatusCode = response.StatusCode,
				       RawContent = response.Content,
				       RawHeaders = response.Headers,
				       ReasonPhrase = response.ReasonPhrase
			       };
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Labels
{
	public class PostOKContent : ResponseContent
	{
		/// <summary>
		///	The global unique identifier (UUID) of the label.
		/// </summary>
		public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		public static ValidatorString Name_Validator = new ValidatorString(null, null, @"^[^\-,\s]([^,(\n)]{0,30}[^,\s])?$", true);

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		public static ValidatorString LabelColor_Validator = new ValidatorString(null, null, @"^#[0-9a-f]{6}$", true);

		/// <summary>
		///	The number of messages in the mailbox carrying this label.
		/// </summary>
		public static ValidatorNumber Counter_Validator = new ValidatorNumber(null, null, false, null, false, true);

		/// <summary>
		///	Indicates if label is user-defined or not.
		/// </summary>
		public static ValidatorBase IsSystemLabel_Validator = new ValidatorBase(true);

		/// <summary>
		///	The global unique identifier (UUID) of the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("id")]
		public string @Id { get; set; }

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("name")]
		public string @Name { get; set; }

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("labelColor")]
		public string @LabelColor { get; set; }

		/// <summary>
		///	The number of messages in the mailbox carrying this label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("counter")]
		public long @Counter { get; set; }

		/// <summary>
		///	Indicates if label is user-defined or not.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("isSystemLabel")]
		public bool @IsSystemLabel { get; set; }

		/// <returns>true if all properties conform to their validator</returns>
		public bool Validate()
		{
			// Stops at the first failing property, so later validators do not run.
			return Id_Validator.Validate(@Id)
				&& Name_Validator.Validate(@Name)
				&& LabelColor_Validator.Validate(@LabelColor)
				&& Counter_Validator.Validate(@Counter)
				&& IsSystemLabel_Validator.Validate(@IsSystemLabel);            
		}
	}

	public class PostRequestParameter
	{
		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		public static ValidatorString Name_Validator = new ValidatorString(null, null, @"^[^\-,\s]([^,(\n)]{0,30}[^,\s])?$", true);

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		public static ValidatorString Color_Validator = new ValidatorString(null, null, @"^#[0-9a-f]{6}$", true);

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("name")]
		public string @Name { get; set; }

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("color")]
		public string @Color { get; set; }

		/// <returns>true if all properties conform to their validator</returns>
		public bool Validate()
		{
			return Name_Validator.Validate(@Name)
				&& Color_Validator.Validate(@Color);            
		}
	}

	public class PostResponse : Response
	{
		private ResponseContent _typedContent;

		public virtual PostOKContent ContentOK
		{
			get { return Content as PostOKContent; }
		}

		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
				{
					return _typedContent;
				}

				var statusCode = StatusCode;
				switch (statusCode)
				{
					case HttpStatusCode.OK:
						// Reads and deserializes the body only on 200 and blocks until done. The
						// result is cached, so the stream is read once. Any other status yields
						// null, and so does ContentOK.
						_typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}

				return _typedContent;
			}
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Labels.LabelByUuid
{
	public class DeleteResponse : Response
	{
	}

	public class GetOKContent : ResponseContent
	{
		/// <summary>
		///	The global unique identifier (UUID) of the label.
		/// </summary>
		public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		public static ValidatorString Name_Validator = new ValidatorString(null, null, @"^[^\-,\s]([^,(\n)]{0,30}[^,\s])?$", true);

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		public static ValidatorString LabelColor_Validator = new ValidatorString(null, null, @"^#[0-9a-f]{6}$", true);

		/// <summary>
		///	The number of messages in the mailbox carrying this label.
		/// </summary>
		public static ValidatorNumber Counter_Validator = new ValidatorNumber(null, null, false, null, false, true);

		/// <summary>
		///	Indicates if label is user-defined or not.
		/// </summary>
		public static ValidatorBase IsSystemLabel_Validator = new ValidatorBase(true);

		/// <summary>
		///	The global unique identifier (UUID) of the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("id")]
		public string @Id { get; set; }

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("name")]
		public string @Name { get; set; }

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("labelColor")]
		public string @LabelColor { get; set; }

		/// <summary>
		///	The number of messages in the mailbox carrying this label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("counter")]
		public long @Counter { get; set; }

		/// <summary>
		///	Indicates if label is user-defined or not.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("isSystemLabel")]
		public bool @IsSystemLabel { get; set; }

		/// <returns>true if all properties conform to their validator</returns>
		public bool Validate()
		{
			return Id_Validator.Validate(@Id)
				&& Name_Validator.Validate(@Name)
				&& LabelColor_Validator.Validate(@LabelColor)
				&& Counter_Validator.Validate(@Counter)
				&& IsSystemLabel_Validator.Validate(@IsSystemLabel);            
		}
	}

	public class GetResponse : Response
	{
		private ResponseContent _typedContent;

		public virtual GetOKContent ContentOK
		{
			get { return Content as GetOKContent; }
		}

		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
				{
					return _typedContent;
				}

				var statusCode = StatusCode;
				switch (statusCode)
				{
					case HttpStatusCode.OK:
						// Reads and deserializes the body only on 200 and blocks until done. The
						// result is cached, so the stream is read once. Any other status yields
						// null, and so does ContentOK.
						_typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}

				return _typedContent;
			}
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Labels.LabelByUuid
{
	public class LabelByUuidResourceType
	{
		private readonly ApiClient proxy;
		internal LabelByUuidResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url { get { return "labels/{label_uuid}"; } }

		/// <param name="labelUuid">
		///	The global unique identifier (UUID) of the label.
		/// </param>
		public virtual async Task<GetResponse> Get(string labelUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var urlPath = "labels/{label_uuid}";
			// Null, empty and whitespace-only ids are rejected before any request is built.
			if (string.IsNullOrWhiteSpace(labelUuid == null ? null : labelUuid.ToString()))
			{
				throw new ArgumentException("Uri parameter labelUuid cannot be null or empty!");
			}
			// The id is put into the path exactly as given, without URL encoding. It must
			// therefore already be safe to use as a path segment.
			urlPath = urlPath.Replace("{"+"label_uuid"+"}", labelUuid.ToString());

			var method = new HttpMethod("GET");

			var request = new HttpRequestMessage(method, urlPath);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if(additionalHeaders != null)
				foreach (var header in additionalHeaders)
					request.Headers.Add(header.Key, header.Value);
			
			// A token passed in by the caller takes precedence. The factory runs only when none is
			// given.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;
			if(cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			return new GetResponse
			       {
				       StatusCode = response.StatusCode,
				       RawContent = response.Content,
				       RawHeaders = response.Headers,
				       ReasonPhrase = response.ReasonPhrase
			       };
		}

		/// <param name="labelUuid">
		///	The global unique identifier (UUID) of the label.
		/// </param>
		public virtual async Task<PutResponse> Put(string labelUuid, PutRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var urlPath = "labels/{label_uuid}";
			if (string.IsNullOrWhiteSpace(labelUuid == null ? null : labelUuid.ToString()))
			{
				throw new ArgumentException("Uri parameter labelUuid cannot be null or empty!");
			}
			// The id is put into the path exactly as given, without URL encoding.
			urlPath = urlPath.Replace("{"+"label_uuid"+"}", labelUuid.ToString());

			var method = new HttpMethod("PUT");

			var request = new HttpRequestMessage(method, urlPath);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if(additionalHeaders != null)
				foreach (var header in additionalHeaders)
					request.Headers.Add(header.Key, header.Value);
			

			// Validation runs only when a handler is registered. Once the handler returns, the
			// request is still sent.
			if (proxy.OnValidationError != null)
			{
				if (!contentBody.Validate())
				{
					proxy.OnValidationError(contentBody);
				}
			}
			request.Content = new ObjectContent(typeof (PutRequestParameter), contentBody, new global::System.Net.Http.Formatting.JsonMediaTypeFormatter());
			
			// The factory runs after the body is attached. A token passed in by the caller takes
			// precedence.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;
			if(cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			return new PutResponse
			       {
				       StatusCode = response.StatusCode,
				       RawContent = response.Content,
				       RawHeaders = response.Headers,
				       ReasonPhrase = response.ReasonPhrase
			       };
		}

		/// <param name="labelUuid">
		///	The global unique identifier (UUID) of the label.
		/// </param>
		public virtual async Task<DeleteResponse> Delete(string labelUuid, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var urlPath = "labels/{label_uuid}";
			if (string.IsNullOrWhiteSpace(labelUuid == null ? null : labelUuid.ToString()))
			{
				throw new ArgumentException("Uri parameter labelUuid cannot be null or empty!");
			}
			// The id is put into the path exactly as given, without URL encoding.
			urlPath = urlPath.Replace("{"+"label_uuid"+"}", labelUuid.ToString());

			var method = new HttpMethod("DELETE");

			var request = new HttpRequestMessage(method, urlPath);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			else
			{
				throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}

			if(additionalHeaders != null)
				foreach (var header in additionalHeaders)
					request.Headers.Add(header.Key, header.Value);
			
			// A token passed in by the caller takes precedence. The factory runs only when none is
			// given.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;
			if(cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			// DeleteResponse has no typed body; callers only check StatusCode.
			return new DeleteResponse
			       {
				       StatusCode = response.StatusCode,
				       RawContent = response.Content,
				       RawHeaders = response.Headers,
				       ReasonPhrase = response.ReasonPhrase
			       };
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Labels.LabelByUuid
{
	public class PutOKContent : ResponseContent
	{
		/// <summary>
		///	The global unique identifier (UUID) of the label.
		/// </summary>
		public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		public static ValidatorString Name_Validator = new ValidatorString(null, null, @"^[^\-,\s]([^,(\n)]{0,30}[^,\s])?$", true);

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		public static ValidatorString LabelColor_Validator = new ValidatorString(null, null, @"^#[0-9a-f]{6}$", true);

		/// <summary>
		///	The number of messages in the mailbox carrying this label.
		/// </summary>
		public static ValidatorNumber Counter_Validator = new ValidatorNumber(null, null, false, null, false, true);

		/// <summary>
		///	Indicates if label is user-defined or not.
		/// </summary>
		public static ValidatorBase IsSystemLabel_Validator = new ValidatorBase(true);

		/// <summary>
		///	The global unique identifier (UUID) of the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("id")]
		public string @Id { get; set; }

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("name")]
		public string @Name { get; set; }

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("labelColor")]
		public string @LabelColor { get; set; }

		/// <summary>
		///	The number of messages in the mailbox carrying this label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("counter")]
		public long @Counter { get; set; }

		/// <summary>
		///	Indicates if label is user-defined or not.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("isSystemLabel")]
		public bool @IsSystemLabel { get; set; }

		/// <returns>true if all properties conform to their validator</returns>
		public bool Validate()
		{
			return Id_Validator.Validate(@Id)
				&& Name_Validator.Validate(@Name)
				&& LabelColor_Validator.Validate(@LabelColor)
				&& Counter_Validator.Validate(@Counter)
				&& IsSystemLabel_Validator.Validate(@IsSystemLabel);            
		}
	}

	public class PutRequestParameter
	{
		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		public static ValidatorString Name_Validator = new ValidatorString(null, null, @"^[^\-,\s]([^,(\n)]{0,30}[^,\s])?$", true);

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		public static ValidatorString Color_Validator = new ValidatorString(null, null, @"^#[0-9a-f]{6}$", true);

		/// <summary>
		///	A human-readable name for the label.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("name")]
		public string @Name { get; set; }

		/// <summary>
		///	The color associated with the label. Color for system labels cannot be changed.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("color")]
		public string @Color { get; set; }

		/// <returns>true if all properties conform to their validator</returns>
		public bool Validate()
		{
			return Name_Validator.Validate(@Name)
				&& Color_Validator.Validate(@Color);            
		}
	}

	public class PutResponse : Response
	{
		private ResponseContent _typedContent;

		public virtual PutOKContent ContentOK
		{
			get { return Content as PutOKContent; }
		}

		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
				{
					return _typedContent;
				}

				var statusCode = StatusCode;
				switch (statusCode)
				{
					case HttpStatusCode.OK:
						// Reads and deserializes the body only on 200 and blocks until done. The
						// result is cached, so the stream is read once. Any other status yields
						// null, and so does ContentOK.
						_typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}

				return _typedContent;
			}
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Keys
{
	public class KeysResourceType
	{
		private readonly ApiClient proxy;
		/// <summary>
		/// Operations related to managing adopt share keys.
		/// </summary>
		public Resources.Keys.AdoptShareKey.AdoptShareKeyResourceType AdoptShareKey { get; private set; }

		/// <summary>
		/// Operations related to recovery keys.
		/// </summary>
		public Resources.Keys.Recovery.RecoveryResourceType Recovery { get; private set; }

		/// <summary>
		/// Every child resource shares this same ApiClient.
		/// </summary>
		internal KeysResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
			this.AdoptShareKey = new Resources.Keys.AdoptShareKey.AdoptShareKeyResourceType(proxy);
			this.Recovery = new Resources.Keys.Recovery.RecoveryResourceType(proxy);
		}

		public string Url { get { return "keys"; } }
	}
}

namespace Melvimex.Communication.Api.Resources.Log
{
	public class LogResourceType
	{
		private readonly ApiClient proxy;
		internal LogResourceType(ApiClient proxy)
		{
			this.proxy = proxy;
		}

		public string Url { get { return "log"; } }

		public virtual async Task<PostResponse> Post(PostRequestParameter contentBody, CancellationToken? cancellationToken = default(CancellationToken?), HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
		{
			var urlPath = "log";

			var method = new HttpMethod("POST");

			var request = new HttpRequestMessage(method, urlPath);
			// Unlike the label calls, a missing token is not an error here; the log entry is then
			// sent without an Authorization header.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
			{
				request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			}
			

			if(additionalHeaders != null)
				foreach (var header in additionalHeaders)
					request.Headers.Add(header.Key, header.Value);
			

			// Validation runs only when a handler is registered. Once the handler returns, the log
			// entry is still sent.
			if (proxy.OnValidationError != null)
			{
				if (!contentBody.Validate())
				{
					proxy.OnValidationError(contentBody);
				}
			}
			request.Content = new ObjectContent(typeof (PostRequestParameter), contentBody, new global::System.Net.Http.Formatting.JsonMediaTypeFormatter());
			
			// The factory runs after the body is attached. A token passed in by the caller takes
			// precedence.
			if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
			{
				cancellationToken = proxy.DefaultCancelTokenFactory(request);
			}
			HttpResponseMessage response;
			if(cancellationToken.HasValue)
			{
				response = await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			}
			else
			{
				response = await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}

			return new PostResponse
			       {
				       StatusCode = response.StatusCode,
				       RawContent = response.Content,
				       RawHeaders = response.Headers,
				       ReasonPhrase = response.ReasonPhrase
			       };
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Log
{
	public class PostRequestParameter
	{
		/// <summary>
		/// Channel and message are each limited to 255 as passed to the validator.
		/// </summary>
		public static ValidatorString Channel_Validator = new ValidatorString(255, null, null, true);

		public static ValidatorBase Level_Validator = new ValidatorBase(true);

		public static ValidatorString Message_Validator = new ValidatorString(255, null, null, true);

		public static ValidatorBase Context_Validator = new ValidatorBase(true);

		[global::Newtonsoft.Json.JsonProperty("channel")]
		public string @Channel { get; set; }

		/// <summary>
		/// The level is written as its enum name, not its number.
		/// </summary>
		[global::Newtonsoft.Json.JsonProperty("level"), global::Newtonsoft.Json.JsonConverter(typeof(TolerantStringEnumConverter))]
		public ELogLevel @Level { get; set; }

		[global::Newtonsoft.Json.JsonProperty("message")]
		public string @Message { get; set; }

		[global::Newtonsoft.Json.JsonProperty("context")]
		public ContextType @Context { get; set; }

		[global::Newtonsoft.Json.JsonIgnore()]
		public Dictionary<string, object> AdditionalProperties {
			get;
			set;
		}

		/// <summary>
		/// Newtonsoft writes the keys of this dictionary as top-level JSON properties next to
		/// channel, level, message and context.
		/// </summary>
		[global::Newtonsoft.Json.JsonExtensionData()]
		private Dictionary<string, object> _additionalProperties {
			get;
			set;
		}

		[global::System.Runtime.Serialization.OnDeserialized()]
		private void OnDeserialized(global::System.Runtime.Serialization.StreamingContext context)
		{
			// After reading, JSON properties with no mapped member are exposed through
			// AdditionalProperties as a separate copy.
			if(_additionalProperties != null)
			{
				this.AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}

		[global::System.Runtime.Serialization.OnSerializing()]
		private void OnSerializing(global::System.Runtime.Serialization.StreamingContext context)
		{
			// Copies the public dictionary into the extension-data field just before writing, so
			// that keys in AdditionalProperties are sent. When it is null, any previous field
			// content is left as it is.
			if(this.AdditionalProperties != null)
			{
				this._additionalProperties = this.AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}

		/// <returns>true if all properties conform to their validator</returns>
		public bool Validate()
		{
			return Channel_Validator.Validate(@Channel)
				&& Level_Validator.Validate(@Level)
				&& Message_Validator.Validate(@Message)
				&& Context_Validator.Validate(@Context);            
		}
	}

	public class PostResponse : Response
	{
	}
}
