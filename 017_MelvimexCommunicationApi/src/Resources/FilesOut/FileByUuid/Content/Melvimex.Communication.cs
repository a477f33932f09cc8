/*
 * Client wrappers for three groups of REST endpoints: raw byte upload to
 * files_out/{file_uuid}/content, fetching a token from external_service_key/g_suite_token, and
 * listing and creating drafts. Each resource class holds the shared ApiClient proxy and builds one
 * HttpRequestMessage per call. The call requires the proxy's OAuth bearer token, adds caller
 * headers, attaches any body, picks a cancellation token and sends through proxy.Client. The
 * status, raw content, headers and reason phrase are wrapped in a Response subclass without
 * checking the status. Typed bodies are parsed later, on demand, and only for 200 OK.
 */
#pragma warning disable RCS1139
#pragma warning disable RCS1037

using System.Linq;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Content {
			
	// CONTENT BODY
	
	public class PostRequestParameter {
		/// <summary>
		/// Becomes the body of a StreamContent in ContentResourceType.Post, so the stream is read
		/// when the request is sent, not when this object is built.
		/// </summary>
		public System.IO.Stream DataStream { get; set; }
		/// <summary>
		/// Copied unchanged into the request's Content-Length header; null leaves that header unset
		/// by this code.
		/// </summary>
		public long? ContentLength { get; set; }
	}

	/// <summary>
	/// Wraps the files_out/{file_uuid}/content endpoint, which only accepts a POST of raw bytes.
	/// </summary>
	public class ContentResourceType
	{
		/// <summary>
		/// Shared client supplying the access token, HttpClient, default cancellation factory and
		/// ConfigureAwait setting; every request built here reads from it.
		/// </summary>
		private readonly Melvimex.Communication.Api.ApiClient proxy;
		
		/// <summary>
		/// Internal, so instances can only be created from inside this assembly.
		/// </summary>
		internal ContentResourceType(Melvimex.Communication.Api.ApiClient proxy)
		{
			this.proxy = proxy;
		}
		/// <summary>
		/// Returns the endpoint template with the {file_uuid} placeholder still unfilled; Post
		/// builds its own copy of this string rather than reading this property.
		/// </summary>
		public string Url {
			get { return "files_out/{file_uuid}/content"; }
		}
		
		
		/// <summary>
		/// Checks fileUuid, builds the URL, then adds the auth header, extra headers, body and
		/// cancellation token in that order before sending. Non-success statuses come back in the
		/// PostResponse rather than as exceptions; only argument, token, header or transport
		/// failures throw.
		/// </summary>
		public virtual async System.Threading.Tasks.Task<PostResponse> Post(string fileUuid, PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null) 
		{
			var url = "files_out/{file_uuid}/content";
			// Null, empty and whitespace-only ids all fail here, before any request object exists.
			if (string.IsNullOrWhiteSpace(fileUuid == null ? null : fileUuid.ToString())) {
				throw new System.ArgumentException("Uri parameter fileUuid cannot be null or empty!");
			}
			// The id is inserted verbatim, with no encoding; for example, "abc" gives
			// "files_out/abc/content".
			url = url.Replace("{file_uuid}", fileUuid.ToString());
			var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"),url);
			// The bearer token is read at call time, so changing OAuthAccessToken on the proxy
			// affects the next call; an empty token throws before anything is sent.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			} else {
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			// HttpRequestHeaders.Add rejects content headers such as Content-Type, so those cannot
			// be passed here; the body's headers are set separately below.
			if (additionalHeaders != null) {
				foreach (var h in additionalHeaders) {
					requestMessage.Headers.Add(h.Key, h.Value);
				}
			}
		// contentBody must not be null; its stream is wrapped, not copied.
		requestMessage.Content = new System.Net.Http.StreamContent(contentBody.DataStream);
		requestMessage.Content.Headers.ContentLength = contentBody.ContentLength;
		// The media type is fixed to application/octet-stream whatever the stream holds.
		requestMessage.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
			// The factory is consulted only when the caller passed no token, and it runs after the
			// body is attached, so it sees the complete request.
			if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue) {
				cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
			}
			System.Net.Http.HttpResponseMessage response;
			// Without a token, the overload without cancellation is used, so the request is
			// limited only by the client's own settings.
			if (cancellationToken.HasValue) {
				response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			} else {
				response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}
			// The HttpResponseMessage's content and headers are handed over as they are; the
			// status code is not inspected.
			var apiResponse = new Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Content.PostResponse { 
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
				};
			return apiResponse;
		}
	}
}

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Content {
	
	/// <summary>
	/// Has no typed Content override, so callers read RawContent directly.
	/// </summary>
	public class PostResponse : Melvimex.Communication.Api.Base.Response {
	}
}

namespace Melvimex.Communication.Api.Resources.ExternalServiceKey {
	
	/// <summary>
	/// Groups the external_service_key resources; it exposes no request methods of its own, only
	/// the GSuiteToken child.
	/// </summary>
	public class ExternalServiceKeyResourceType
	{
		private readonly Melvimex.Communication.Api.ApiClient proxy;
		
		public Melvimex.Communication.Api.Resources.ExternalServiceKey.GSuiteToken.GSuiteTokenResourceType GSuiteToken { get; private set; }
		
		internal ExternalServiceKeyResourceType(Melvimex.Communication.Api.ApiClient proxy)
		{
			this.proxy = proxy;
			// The child is created eagerly and shares the same proxy, so token and client settings
			// apply to it too.
			this.GSuiteToken = new Melvimex.Communication.Api.Resources.ExternalServiceKey.GSuiteToken.GSuiteTokenResourceType(proxy);
		}
		public string Url {
			get { return "external_service_key"; }
		}
	}
}

namespace Melvimex.Communication.Api.Resources.ExternalServiceKey.GSuiteToken {
	
	// RESPONSE CONTENT
	
	public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent {
		// token
		[Newtonsoft.Json.JsonProperty("token")]
		public string Token { get; set; }
		/// <summary>
		/// Token has no NullValueHandling.Ignore and is the only field checked by Validate.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorString Token_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
		
		// expirationTime
		[Newtonsoft.Json.JsonProperty("expirationTime", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Nullable<System.DateTimeOffset> ExpirationTime { get; set; }
		/// <summary>
		/// ExpirationTime is ignored on null and is not part of Validate.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorBase ExpirationTime_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
		
		
		/// <summary>
		/// Returns only Token_Validator's verdict; ExpirationTime is never consulted.
		/// </summary>
		public bool Validate() {
			return Token_Validator.Validate(Token);
		}
	}
	
	// RESPONSES
	
	public class GetResponse : Melvimex.Communication.Api.Base.Response {
		/// <summary>
		/// Holds the parsed body after the first successful read so later reads do not parse
		/// RawContent again.
		/// </summary>
		private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
		
		/// You need to specify a valid statuscode, otherwise it is not possible to know which content to return
		public override Melvimex.Communication.Api.Base.ResponseContent Content { 
			// The body type is chosen by StatusCode; only 200 OK has a mapped type.
			get {
				if (_typedContent == null) {
					switch (StatusCode) {
					case System.Net.HttpStatusCode.OK: // OK
						// Blocks on the asynchronous read; ConfigureAwait(false) keeps the
						// continuation off the captured context, which matters when the getter
						// runs on a single-threaded context.
						_typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.ExternalServiceKey.GSuiteToken.GetOKContent>().ConfigureAwait(continueOnCapturedContext: false).GetAwaiter().GetResult();
						break;
				}
				}
				// For any status other than OK this is null; if the OK body parses to null, the
				// next access reads again.
				return _typedContent; 
		} }
		
		/// <summary>
		/// The `as` cast yields null whenever Content is null, so callers should check StatusCode
		/// or test for null.
		/// </summary>
		public virtual Melvimex.Communication.Api.Resources.ExternalServiceKey.GSuiteToken.GetOKContent ContentOK { get {
			return Content as Melvimex.Communication.Api.Resources.ExternalServiceKey.GSuiteToken.GetOKContent;
		}}
	}
	
	/// <summary>
	/// Wraps GET external_service_key/g_suite_token, an endpoint that takes no parameters and no
	/// body.
	/// </summary>
	public class GSuiteTokenResourceType
	{
		private readonly Melvimex.Communication.Api.ApiClient proxy;
		

		internal GSuiteTokenResourceType(Melvimex.Communication.Api.ApiClient proxy)
		{
			this.proxy = proxy;
		}
		public string Url {
			get { return "external_service_key/g_suite_token"; }
		}
		
		
		/// <summary>
		/// Generates a token that can be used to authenticate MELVIMEX services APIs, currently experimental. // getGSuiteToken
		/// </summary>
		public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null) 
		{
			// The URL is a fixed literal, with no placeholders or query string.
			var url = "external_service_key/g_suite_token";
			var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"),url);
			// Same rule as the other calls: a missing or empty OAuthAccessToken throws
			// InvalidOperationException before sending.
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			} else {
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			if (additionalHeaders != null) {
				foreach (var h in additionalHeaders) {
					requestMessage.Headers.Add(h.Key, h.Value);
				}
			}
			// no body
			if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue) {
				// Only reached when the caller passed no token; the factory receives the bodiless
				// GET.
				cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
			}
			System.Net.Http.HttpResponseMessage response;
			if (cancellationToken.HasValue) {
				response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			} else {
				response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}
			// The token body is not parsed here; it is read later through GetResponse.Content or
			// ContentOK.
			var apiResponse = new Melvimex.Communication.Api.Resources.ExternalServiceKey.GSuiteToken.GetResponse { 
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
				};
			return apiResponse;
		}
	}
}

namespace Melvimex.Communication.Api.Resources.Drafts {
	
	// RESPONSE CONTENT
	
	public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent {
		// items
		[Newtonsoft.Json.JsonProperty("items")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.DraftResponse> Items { get; set; }
		/// <summary>
		/// Items and Pagination both lack NullValueHandling.Ignore, so Validate checks both.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorArray Items_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
		
		// pagination
		[Newtonsoft.Json.JsonProperty("pagination")]
		public Melvimex.Communication.Api.Models.CommonPagination Pagination { get; set; }
		/// <summary>
		/// Pagination holds the paging data that goes with Items.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorBase Pagination_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
		
		
		/// <summary>
		/// Both validators must pass; the &amp;&amp; stops at the first failure.
		/// </summary>
		public bool Validate() {
			return Items_Validator.Validate(Items) &&
			Pagination_Validator.Validate(Pagination);
		}
	}
	
	/// <summary>
	/// Body of a 200 reply to draft creation; the fields set with NullValueHandling.Ignore are
	/// optional, and Validate skips them.
	/// </summary>
	public class PostOKContent : Melvimex.Communication.Api.Base.ResponseContent {
		// body
		[Newtonsoft.Json.JsonProperty("body")]
		public string Body { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorString Body_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
		
		// contentType
		[Newtonsoft.Json.JsonProperty("contentType")]
		public string ContentType { get; set; }
		/// <summary>
		/// The pattern names text/plain, text/html and application/melvimex-special+json; the
		/// request class below uses the same pattern.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorString ContentType_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^(text/(plain|html))|(application/melvimex-special\+json)$", true);
		
		// created
		[Newtonsoft.Json.JsonProperty("created")]
		public System.DateTimeOffset Created { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorBase Created_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
		
		// creatorType
		[Newtonsoft.Json.JsonProperty("creatorType")]
		[Newtonsoft.Json.JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
		public Melvimex.Communication.Api.Models.EDraftCreatorType CreatorType { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorBase CreatorType_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
		
		// draftType
		[Newtonsoft.Json.JsonProperty("draftType")]
		[Newtonsoft.Json.JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
		public Melvimex.Communication.Api.Models.EDraftType DraftType { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorBase DraftType_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
		
		// files
		[Newtonsoft.Json.JsonProperty("files")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.FileOutResponse> Files { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorArray Files_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
		
		// documentIds
		[Newtonsoft.Json.JsonProperty("documentIds", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<string> DocumentIds { get; set; }
		/// <summary>
		/// DocumentIds is ignored on null and is not part of Validate.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorArray DocumentIds_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, 0, true, true);
		
		// id
		[Newtonsoft.Json.JsonProperty("id")]
		public string Id { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
		
		// messageDefinitionId
		[Newtonsoft.Json.JsonProperty("messageDefinitionId", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string MessageDefinitionId { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorString MessageDefinitionId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);
		
		// modified
		[Newtonsoft.Json.JsonProperty("modified")]
		public System.DateTimeOffset Modified { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorBase Modified_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
		
		// quote
		[Newtonsoft.Json.JsonProperty("quote", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Melvimex.Communication.Api.Models.DraftQuoteResponse Quote { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorBase Quote_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
		
		// recipients
		[Newtonsoft.Json.JsonProperty("recipients")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Recipient> Recipients { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorArray Recipients_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
		
		// readOnlyToRecipient
		[Newtonsoft.Json.JsonProperty("readOnlyToRecipient")]
		public System.Boolean ReadOnlyToRecipient { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorBase ReadOnlyToRecipient_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
		
		// subject
		[Newtonsoft.Json.JsonProperty("subject", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Subject { get; set; }
		/// <summary>
		/// Subject, like the other Ignore fields, is not part of Validate, so this validator is
		/// unused by it.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorString Subject_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, 0, null, false);
		
		// scheduledExpiration
		[Newtonsoft.Json.JsonProperty("scheduledExpiration", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Melvimex.Communication.Api.Models.ScheduledExpirationDraft ScheduledExpiration { get; set; }
		public static Melvimex.Communication.Api.Base.ValidatorBase ScheduledExpiration_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
		
		
		/// <summary>
		/// Checks exactly the ten properties declared without NullValueHandling.Ignore;
		/// DocumentIds, MessageDefinitionId, Quote, Subject and ScheduledExpiration are skipped.
		/// </summary>
		public bool Validate() {
			return Body_Validator.Validate(Body) &&
			ContentType_Validator.Validate(ContentType) &&
			Created_Validator.Validate(Created) &&
			CreatorType_Validator.Validate(CreatorType) &&
			DraftType_Validator.Validate(DraftType) &&
			Files_Validator.Validate(Files) &&
			Id_Validator.Validate(Id) &&
			Modified_Validator.Validate(Modified) &&
			Recipients_Validator.Validate(Recipients) &&
			ReadOnlyToRecipient_Validator.Validate(ReadOnlyToRecipient);
		}
	}
	
	// REQUEST BODY
	
	public class PostRequestParameter {
		
		/// <summary>
		/// These validators are separate from the response ones and take different arguments; for
		/// example, ContentType's flag is false here but true in PostOKContent.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);
		public static Melvimex.Communication.Api.Base.ValidatorString Body_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
		public static Melvimex.Communication.Api.Base.ValidatorString ContentType_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^(text/(plain|html))|(application/melvimex-special\+json)$", false);
		public static Melvimex.Communication.Api.Base.ValidatorBase CreatorType_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
		public static Melvimex.Communication.Api.Base.ValidatorBase DraftType_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
		/// <summary>
		/// The request-side Files validator takes 50 and 0, whereas PostOKContent.Files_Validator
		/// takes nulls.
		/// </summary>
		public static Melvimex.Communication.Api.Base.ValidatorArray Files_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(50, 0, true, false);
		public static Melvimex.Communication.Api.Base.ValidatorArray DocumentIds_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, 0, true, true);
		public static Melvimex.Communication.Api.Base.ValidatorBase EmailProperties_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
		public static Melvimex.Communication.Api.Base.ValidatorString MessageDefinitionId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, false);
		public static Melvimex.Communication.Api.Base.ValidatorBase Quote_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
		public static Melvimex.Communication.Api.Base.ValidatorArray Recipients_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, 0, true, false);
		public static Melvimex.Communication.Api.Base.ValidatorString Subject_Validator = new Melvimex.Communication.Api.Base.ValidatorString(255, 0, null, false);
		public static Melvimex.Communication.Api.Base.ValidatorBase UserClassifications_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);
		public static Melvimex.Communication.Api.Base.ValidatorBase ScheduledExpiration_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

		/// <summary>
		/// NullValueHandling.Ignore means Json.NET leaves the property out of the JSON when it is
		/// null, so the server sees it as absent.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("id", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Id { get; set; }

		[Newtonsoft.Json.JsonProperty("body")]
		public string Body { get; set; }

		[Newtonsoft.Json.JsonProperty("contentType", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ContentType { get; set; }

		/// <summary>
		/// CreatorType is a non-nullable enum, so it is always written, even when left at its
		/// default value.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("creatorType")]
		[Newtonsoft.Json.JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
		public Melvimex.Communication.Api.Models.EDraftCreatorType CreatorType { get; set; }

		/// <summary>
		/// Nullable with Ignore, so an unset DraftType is left out instead of sending the enum's
		/// default value.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("draftType", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		[Newtonsoft.Json.JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
		public Melvimex.Communication.Api.Models.EDraftType? DraftType { get; set; }

		/// <summary>
		/// Files has no Ignore setting, so a null collection is written as JSON null.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("files")]
		public System.Collections.Generic.ICollection<string> Files { get; set; }

		[Newtonsoft.Json.JsonProperty("documentIds", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.ICollection<string> DocumentIds { get; set; }

		[Newtonsoft.Json.JsonProperty("emailProperties", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Melvimex.Communication.Api.Models.EmailProperties EmailProperties { get; set; }

		[Newtonsoft.Json.JsonProperty("messageDefinitionId", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string MessageDefinitionId { get; set; }

		[Newtonsoft.Json.JsonProperty("quote", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Melvimex.Communication.Api.Models.QuoteRequest Quote { get; set; }

		[Newtonsoft.Json.JsonProperty("recipients")]
		public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Recipient> Recipients { get; set; }

		[Newtonsoft.Json.JsonProperty("subject", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Subject { get; set; }

		[Newtonsoft.Json.JsonProperty("userClassifications", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Melvimex.Communication.Api.Models.EntityUserClassifications UserClassifications { get; set; }

		[Newtonsoft.Json.JsonProperty("scheduledExpiration", NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Melvimex.Communication.Api.Models.ScheduledExpirationDraft ScheduledExpiration { get; set; }
		
		/// <summary>
		/// Public copy of unknown JSON properties, hidden from Json.NET itself; the two callbacks
		/// below keep it in step with _additionalProperties.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }
		
		/// <summary>
		/// The dictionary Json.NET fills with incoming properties that match no member and writes
		/// out as top-level properties on serialization.
		/// </summary>
		[Newtonsoft.Json.JsonExtensionData]
		private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }
		
		/// <summary>
		/// After reading, copies the captured extras into a new public dictionary; for example,
		/// {"body":"x","foo":1} leaves AdditionalProperties["foo"] set to 1.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			if (_additionalProperties != null) {
				AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}
		
		/// <summary>
		/// Before writing, replaces the private dictionary with a copy of the public one; when
		/// AdditionalProperties is null, any earlier private extras are left in place and still
		/// written.
		/// </summary>
		[System.Runtime.Serialization.OnSerializing]
		private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
		{
			if (AdditionalProperties != null) {
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
		}
		
		
		/// <summary>
		/// Checks only Body, CreatorType, Files and Recipients, the four properties serialized
		/// without NullValueHandling.Ignore.
		/// </summary>
		public bool Validate() {
			return Body_Validator.Validate(Body) &&
			CreatorType_Validator.Validate(CreatorType) &&
			Files_Validator.Validate(Files) &&
			Recipients_Validator.Validate(Recipients);
		}
	}
	
	// RESPONSES
	
	public class GetResponse : Melvimex.Communication.Api.Base.Response {
		/// <summary>
		/// Same lazy scheme as the token response: the first read for status OK parses RawContent
		/// into GetOKContent and caches it.
		/// </summary>
		private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
		
		/// You need to specify a valid statuscode, otherwise it is not possible to know which content to return
		public override Melvimex.Communication.Api.Base.ResponseContent Content { 
			get {
				if (_typedContent == null) {
					switch (StatusCode) {
					case System.Net.HttpStatusCode.OK: // OK
						// Blocks the calling thread until the body is read and deserialized.
						_typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Drafts.GetOKContent>().ConfigureAwait(continueOnCapturedContext: false).GetAwaiter().GetResult();
						break;
				}
				}
				return _typedContent; 
		} }
		
		public virtual Melvimex.Communication.Api.Resources.Drafts.GetOKContent ContentOK { get {
			return Content as Melvimex.Communication.Api.Resources.Drafts.GetOKContent;
		}}
	}
	
	/// <summary>
	/// Lazily parses a 200 reply into PostOKContent; other statuses give null.
	/// </summary>
	public class PostResponse : Melvimex.Communication.Api.Base.Response {
		private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
		
		/// You need to specify a valid statuscode, otherwise it is not possible to know which content to return
		public override Melvimex.Communication.Api.Base.ResponseContent Content { 
			get {
				if (_typedContent == null) {
					switch (StatusCode) {
					case System.Net.HttpStatusCode.OK: // OK
						// Parsing happens on first access to Content or ContentOK, not when Post
						// returns.
						_typedContent = RawContent.ReadAsAsync<Melvimex.Communication.Api.Resources.Drafts.PostOKContent>().ConfigureAwait(continueOnCapturedContext: false).GetAwaiter().GetResult();
						break;
				}
				}
				return _typedContent; 
		} }
		
		public virtual Melvimex.Communication.Api.Resources.Drafts.PostOKContent ContentOK { get {
			return Content as Melvimex.Communication.Api.Resources.Drafts.PostOKContent;
		}}
	}
	
	
	/// <summary>
	/// Root of the drafts resources: it lists and creates drafts itself and exposes five child
	/// resources.
	/// </summary>
	public class DraftsResourceType
	{
		private readonly Melvimex.Communication.Api.ApiClient proxy;
		
		public Melvimex.Communication.Api.Resources.Drafts.Finalize.FinalizeResourceType Finalize { get; private set; }
		public Melvimex.Communication.Api.Resources.Drafts.Metadata.MetadataResourceType Metadata { get; private set; }
		public Melvimex.Communication.Api.Resources.Drafts.Sent.SentResourceType Sent { get; private set; }
		public Melvimex.Communication.Api.Resources.Drafts.Validation.ValidationResourceType Validation { get; private set; }
		public Melvimex.Communication.Api.Resources.Drafts.DraftByUuid.DraftByUuidResourceType DraftByUuid { get; private set; }
		
		/// <summary>
		/// Each child receives the same proxy, so all draft calls share one token, one client and
		/// one cancellation factory.
		/// </summary>
		internal DraftsResourceType(Melvimex.Communication.Api.ApiClient proxy)
		{
			this.proxy = proxy;
			this.Finalize = new Melvimex.Communication.Api.Resources.Drafts.Finalize.FinalizeResourceType(proxy);
			this.Metadata = new Melvimex.Communication.Api.Resources.Drafts.Metadata.MetadataResourceType(proxy);
			this.Sent = new Melvimex.Communication.Api.Resources.Drafts.Sent.SentResourceType(proxy);
			this.Validation = new Melvimex.Communication.Api.Resources.Drafts.Validation.ValidationResourceType(proxy);
			this.DraftByUuid = new Melvimex.Communication.Api.Resources.Drafts.DraftByUuid.DraftByUuidResourceType(proxy);
		}
		/// <summary>
		/// Plain path with no placeholders; the methods below build their URLs from their own
		/// literal.
		/// </summary>
		public string Url {
			get { return "drafts"; }
		}
		
		
		/// <summary>
		/// List drafts // listDrafts
		/// </summary>
		public virtual async System.Threading.Tasks.Task<GetResponse> Get(long? offset, long? limit, string creator, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null) 
		{
			// Starts from the relative path "drafts"; query parameters are appended only when
			// present.
			var url = "drafts";
			var queryString = string.Empty;
			// A parameter is added only if it is non-null and GetAsString gives a non-blank
			// string; "&" is added only when something is already in the query. If GetAsString
			// renders 20 as "20", then offset 20, limit null and creator "me" give
			// "drafts?offset=20&creator=me".
			queryString += (string.IsNullOrWhiteSpace(offset.HasValue ? Melvimex.Communication.Api.ApiClient.GetAsString(offset) : null) ? "" : (queryString.Any() ? "&" : "") + "offset=" + System.Web.HttpUtility.UrlEncode(Melvimex.Communication.Api.ApiClient.GetAsString(offset)));
			// offset and limit are nullable, so 0 is sent but null is left out.
			queryString += (string.IsNullOrWhiteSpace(limit.HasValue ? Melvimex.Communication.Api.ApiClient.GetAsString(limit) : null) ? "" : (queryString.Any() ? "&" : "") + "limit=" + System.Web.HttpUtility.UrlEncode(Melvimex.Communication.Api.ApiClient.GetAsString(limit)));
			// Values are passed through HttpUtility.UrlEncode, which turns a space into "+".
			queryString += (string.IsNullOrWhiteSpace(creator == null ? null : Melvimex.Communication.Api.ApiClient.GetAsString(creator)) ? "" : (queryString.Any() ? "&" : "") + "creator=" + System.Web.HttpUtility.UrlEncode(Melvimex.Communication.Api.ApiClient.GetAsString(creator)));
			// The "?" is added only when at least one parameter survived, so an empty query leaves
			// the bare path.
			url += queryString.Any() ? "?" + queryString : "";
			var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"),url);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			} else {
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			if (additionalHeaders != null) {
				foreach (var h in additionalHeaders) {
					requestMessage.Headers.Add(h.Key, h.Value);
				}
			}
			// no body
			if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue) {
				// The factory sees the final URL, including the query string.
				cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
			}
			System.Net.Http.HttpResponseMessage response;
			if (cancellationToken.HasValue) {
				response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			} else {
				response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}
			// Status, content, headers and reason are copied into the wrapper; the listing itself
			// is read later through ContentOK.
			var apiResponse = new Melvimex.Communication.Api.Resources.Drafts.GetResponse { 
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
				};
			return apiResponse;
		}
		
		/// <summary>
		/// Create a new draft // createDraft
		/// </summary>
		public virtual async System.Threading.Tasks.Task<PostResponse> Post(Melvimex.Communication.Api.Resources.Drafts.PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null) 
		{
			// Creates a draft from a JSON body; the order is auth header, extra headers, optional
			// validation, body, cancellation token, then send.
			var url = "drafts";
			var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"),url);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) {
				requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
			} else {
				throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
			}
			if (additionalHeaders != null) {
				foreach (var h in additionalHeaders) {
					requestMessage.Headers.Add(h.Key, h.Value);
				}
			}
		// Validation runs only when a handler is registered. A failed check calls the handler with
		// the body and then continues to send unless the handler throws. With a handler set,
		// contentBody must not be null.
		if (proxy.OnValidationError != null) {
			if (!contentBody.Validate()) { proxy.OnValidationError(contentBody); }
		}
		// JsonMediaTypeFormatter serializes through Json.NET, so the JsonProperty settings and the
		// OnSerializing callback above decide the JSON sent.
		requestMessage.Content = new System.Net.Http.ObjectContent(typeof(Melvimex.Communication.Api.Resources.Drafts.PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			// As in the other calls, an explicit caller token takes precedence over the proxy's
			// factory.
			if (proxy.DefaultCancelTokenFactory != null && !cancellationToken.HasValue) {
				cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
			}
			System.Net.Http.HttpResponseMessage response;
			if (cancellationToken.HasValue) {
				response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
			} else {
				response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
			}
			var apiResponse = new Melvimex.Communication.Api.Resources.Drafts.PostResponse { 
				StatusCode = response.StatusCode,
				RawContent = response.Content,
				RawHeaders = response.Headers,
				ReasonPhrase = response.ReasonPhrase
				};
			// Transport failures surface from SendAsync as exceptions; any HTTP status, including
			// errors, is returned in this PostResponse.
			return apiResponse;
		}
	}
}
