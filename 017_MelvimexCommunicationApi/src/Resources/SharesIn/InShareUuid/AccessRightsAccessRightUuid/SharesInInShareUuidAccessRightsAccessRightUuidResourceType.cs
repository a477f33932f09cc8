/*
 * Client for one access right of an incoming share: it reads the right's details, answers its
 * challenge to gain access, and sends a bodiless update, all as authenticated requests on the same
 * path. The constructor hands the shared ApiClient to three child resources, so every nested call
 * uses the same HttpClient, token and settings. Each method fills the two path placeholders and
 * adds the bearer header and any extra headers. It then validates and serializes a body where
 * there is one, resolves a cancellation token and returns a response wrapper without inspecting
 * the status. The Get and Post wrappers parse typed content only for a 200 reply, lazily and once.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid
{
    public class AccessRightsAccessRightUuidResourceType
    {
        private readonly ApiClient proxy;


        /// <summary>
        /// The child resources are set only in the constructor, because their setters are private.
        /// </summary>
        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Inaccessible.InaccessibleResourceType Inaccessible { get; private set; }


        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Remember.RememberResourceType Remember { get; private set; }


        public Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Upgrade.UpgradeResourceType Upgrade { get; private set; }


        /// <summary>
        /// Every child receives the same proxy instance, so setting the access token on it before
        /// any call covers this resource and its nested ones.
        /// </summary>
        internal AccessRightsAccessRightUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            this.Inaccessible = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Inaccessible.InaccessibleResourceType(proxy);
            this.Remember = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Remember.RememberResourceType(proxy);
            this.Upgrade = new Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Upgrade.UpgradeResourceType(proxy);
        }

        /// <summary>
        /// Template only; each method below rebuilds and fills its own copy per call.
        /// </summary>
        public string Url { get { return "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}"; } }

        
		
		
		
        /// <summary>
        /// Retrieve the details of an access right
        /// </summary>
        /// <param name="inShareUuid">UUID of the share</param>
        /// <param name="accessRightUuid">UUID of the access right</param>
        public virtual async Task<GetResponse> Get(string inShareUuid, string accessRightUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string uri = "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}";
			// inShareUuid is checked before accessRightUuid, so when both are blank the exception
			// names inShareUuid.
			if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) { throw new ArgumentException("Uri parameter inShareUuid cannot be null or empty!"); }
			uri = uri.Replace("{in_share_uuid}", inShareUuid.ToString());
			if (string.IsNullOrWhiteSpace(accessRightUuid?.ToString())) { throw new ArgumentException("Uri parameter accessRightUuid cannot be null or empty!"); }
			uri = uri.Replace("{access_right_uuid}", accessRightUuid.ToString());

			// The message is created before the token check, but a missing OAuthAccessToken throws
			// InvalidOperationException before anything is sent.
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("GET"), uri);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) { request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken); }
			else { throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); }

			// Extra headers are added after Authorization. HttpRequestHeaders.Add rejects content
			// headers such as Content-Type, so passing one throws here before the request is sent.
			if (additionalHeaders != null) { foreach (var item in additionalHeaders) { request.Headers.Add(item.Key, item.Value); } }

			// The factory receives the finished request, so it can base the token on the method or
			// URI.
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
			HttpResponseMessage response = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

			// Non-success status codes do not throw, so the caller must check StatusCode. The body
			// stays unread until Content is accessed.
			return new GetResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
		
		
		
        /// <summary>
        /// Gain access to a file share
        /// </summary>
        /// <param name="inShareUuid">UUID of the share</param>
        /// <param name="accessRightUuid">UUID of the access right</param>
        public virtual async Task<PostResponse> Post(string inShareUuid, string accessRightUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			// Same path as Get; only the method and the JSON body differ.
			string uri = "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}";
			if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) { throw new ArgumentException("Uri parameter inShareUuid cannot be null or empty!"); }
			uri = uri.Replace("{in_share_uuid}", inShareUuid.ToString());
			if (string.IsNullOrWhiteSpace(accessRightUuid?.ToString())) { throw new ArgumentException("Uri parameter accessRightUuid cannot be null or empty!"); }
			uri = uri.Replace("{access_right_uuid}", accessRightUuid.ToString());

			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), uri);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) { request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken); }
			else { throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); }

			if (additionalHeaders != null) { foreach (var item in additionalHeaders) { request.Headers.Add(item.Key, item.Value); } }

			// A null contentBody throws NullReferenceException here only when a validation handler
			// is set. Validate checks just Response, so DownloadGrant may be null.
			if (proxy.OnValidationError != null && !contentBody.Validate()) proxy.OnValidationError(contentBody);
			// The body is serialized under the declared PostRequestParameter type by a
			// JsonMediaTypeFormatter, which also sets the JSON content type on it.
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
			// The POST is awaited with ConfigureAwait(proxy.ConfigAwait), so the client's setting
			// decides whether the continuation returns to the caller's context.
			HttpResponseMessage response = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

			return new PostResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
		
		
		
        /// <summary>
        /// Update the details of an access right
        /// </summary>
        /// <param name="inShareUuid">UUID of the share</param>
        /// <param name="accessRightUuid">UUID of the access right</param>
        public virtual async Task<PutResponse> Put(string inShareUuid, string accessRightUuid, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string uri = "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}";
			if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) { throw new ArgumentException("Uri parameter inShareUuid cannot be null or empty!"); }
			uri = uri.Replace("{in_share_uuid}", inShareUuid.ToString());
			if (string.IsNullOrWhiteSpace(accessRightUuid?.ToString())) { throw new ArgumentException("Uri parameter accessRightUuid cannot be null or empty!"); }
			uri = uri.Replace("{access_right_uuid}", accessRightUuid.ToString());

			// Unlike Post, the PUT carries no body and runs no validation; the request holds only
			// the path, authorization and extra headers.
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("PUT"), uri);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) { request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken); }
			else { throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); }

			if (additionalHeaders != null) { foreach (var item in additionalHeaders) { request.Headers.Add(item.Key, item.Value); } }

			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
			HttpResponseMessage response = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

			// PutResponse defines no typed content, so callers read StatusCode, RawHeaders or
			// RawContent directly.
			return new PutResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
		
		
		
    /// <inheritdoc />
    public class GetOKContent : ResponseContent
    {
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
		public static ValidatorBase AccessType_Validator = new ValidatorBase(true);
		public static ValidatorString ChallengeInformation_Validator = new ValidatorString(null, null, null, false);
		/// <summary>
		/// The identifier of the person to whom the access right was granted
		/// </summary>
		[JsonProperty("id")]
		public string Id { get; set; }
		
		/// <summary>
		/// The access type
		/// </summary>
		[JsonProperty("accessType")]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public EAccessRightType AccessType { get; set; }
		
		/// <summary>
		/// The challenge configuration
		/// </summary>
		[JsonProperty("challengeInformation", NullValueHandling = NullValueHandling.Include)]
		public string ChallengeInformation { get; set; }
		
		/// <summary>
		/// Returns true only when both Id and AccessType pass their validators.
		/// ChallengeInformation plays no part, so a null value there still validates.
		/// </summary>
		public bool Validate()
		{
			return Id_Validator.Validate(this.Id) && AccessType_Validator.Validate(this.AccessType);
		}
	}

    /// <summary>
    /// Returned by Get; it holds the raw HttpContent so that parsing waits until a caller reads
    /// Content.
    /// </summary>
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
				// A non-null cache returns at once. For any status other than 200 the switch
				// assigns nothing, so the getter returns null and repeats the check on every read.
				if (_typedContent != null) return _typedContent;
                switch (this.StatusCode)
                {
					// Blocks the calling thread until the body is read and deserialized, and
					// ConfigureAwait(false) keeps that continuation off the caller's context. With
					// ResponseHeadersRead, this is where the body is actually downloaded.
					case HttpStatusCode.OK: _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
				}
				return _typedContent;
            }
        }

        
        /// <summary>
        /// Null whenever the status was not 200, because the cached content is then null and the
        /// as-cast yields null.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return this.Content as GetOKContent; } }

		// <summary>Successful operation.<summary>
    }
	
	
    /// <inheritdoc />
    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Validate for this reply looks only at Token, so a null or empty AccessRights set still
        /// validates.
        /// </summary>
        public static ValidatorArray AccessRights_Validator = new ValidatorArray(null, null, false, false);
		public static ValidatorString Token_Validator = new ValidatorString(null, null, null, true);
		/// <summary>
		/// A set of access rights
		/// </summary>
		[JsonProperty("accessRights", NullValueHandling = NullValueHandling.Include)]
		public ICollection<string> AccessRights { get; set; }
		
		/// <summary>
		/// The challenge token used to verify the challenge. This token must be
		///                         passed as token request header to AccessRights/Upgrade and Share/Reply, among others, for this purpose.
		/// </summary>
		[JsonProperty("token")]
		public string Token { get; set; }
		
		public bool Validate()
		{
			return Token_Validator.Validate(this.Token);
		}
	}
	
	
    /// <summary>
    /// DownloadGrant is written even when null because of NullValueHandling.Include, so the server
    /// always receives the key. Response is the only field Validate checks.
    /// </summary>
    public class PostRequestParameter
    {
        public static ValidatorString DownloadGrant_Validator = new ValidatorString(null, null, null, false);
		public static ValidatorString Response_Validator = new ValidatorString(null, null, null, true);
		/// <summary>
		/// The download grant if one was provided in the access email
		/// </summary>
		[JsonProperty("downloadGrant", NullValueHandling = NullValueHandling.Include)]
		public string DownloadGrant { get; set; }
		
		/// <summary>
		/// The challenge response
		/// </summary>
		[JsonProperty("response")]
		public string Response { get; set; }
		
		public bool Validate()
		{
			return Response_Validator.Validate(this.Response);
		}
	}

    public class PostResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
				// Uses the same caching rule as GetResponse: only a 200 reply is parsed, once,
				// into PostOKContent, and the caller passes its Token on in the headers of later
				// requests.
				if (_typedContent != null) return _typedContent;
                switch (this.StatusCode)
                {
					case HttpStatusCode.OK: _typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
				}
				return _typedContent;
            }
        }

        
        public virtual PostOKContent ContentOK { get { return this.Content as PostOKContent; } }

		// <summary>Successful operation.<summary>
    }
	

    /// <summary>
    /// Has no Content override of its own, so whatever the base Response provides applies.
    /// </summary>
    public class PutResponse : Response {}
}
