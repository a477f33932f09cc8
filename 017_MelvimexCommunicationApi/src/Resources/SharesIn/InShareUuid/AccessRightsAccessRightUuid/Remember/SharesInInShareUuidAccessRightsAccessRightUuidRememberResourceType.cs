/*
 * Sends an authenticated POST to the remember path of one access right in an incoming share and
 * wraps the reply. RememberResourceType.Post fills both placeholders of the path template and
 * attaches the bearer token held by the shared ApiClient. It then serializes a
 * PostRequestParameter as JSON and hands the request to the client's HttpClient. PostResponse
 * keeps the raw status, headers and content. It parses a PostOKContent carrying the rvrToken only
 * when the status is 200, and only when its Content is first read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Remember
{
    public class RememberResourceType
    {
        /// <summary>
        /// Shared client that supplies the HttpClient, access token, validation callback, default
        /// cancellation factory and await setting. Each call reads these at send time, so changing
        /// them on the client affects later calls.
        /// </summary>
        private readonly ApiClient proxy;

        internal RememberResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Returns the unfilled template with its braces; Post builds and fills its own copy
        /// instead of reading this.
        /// </summary>
        public string Url { get { return "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}/remember"; } }

        
		
        /// <summary>
        /// Request a remember-verification-recipient-token
        /// </summary>
        /// <param name="inShareUuid">UUID of the share</param>
        /// <param name="accessRightUuid">UUID of the access right</param>
        public virtual async Task<PostResponse> Post(string inShareUuid, string accessRightUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string uri = "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}/remember";
			// Each identifier is checked before its placeholder is replaced, so a null, empty or
			// whitespace value throws ArgumentException and nothing is sent. For example, "abc"
			// and "def" give shares_in/abc/access_rights/def/remember.
			if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) { throw new ArgumentException("Uri parameter inShareUuid cannot be null or empty!"); }
			uri = uri.Replace("{in_share_uuid}", inShareUuid.ToString());
			if (string.IsNullOrWhiteSpace(accessRightUuid?.ToString())) { throw new ArgumentException("Uri parameter accessRightUuid cannot be null or empty!"); }
			uri = uri.Replace("{access_right_uuid}", accessRightUuid.ToString());

			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), uri);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) { request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken); }
			else { throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); }

			if (additionalHeaders != null) { foreach (var item in additionalHeaders) { request.Headers.Add(item.Key, item.Value); } }

			// The body is validated only when a handler is registered, and a failed check does not
			// by itself stop the request: after the callback returns, the body is still serialized
			// and sent.
			if (proxy.OnValidationError != null && !contentBody.Validate()) proxy.OnValidationError(contentBody);
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			// An explicit token always wins and the factory is asked only when none was passed. If
			// neither yields a token, the overload without one is used.
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
			HttpResponseMessage response = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

			return new PostResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
	
	
	
    /// <inheritdoc />
    public class PostOKContent : ResponseContent
    {
        public static ValidatorString RvrToken_Validator = new ValidatorString(null, null, null, true);
		/// <summary>
		/// A recipient token
		/// </summary>
		[JsonProperty("rvrToken")]
		public string RvrToken { get; set; }
		
		public bool Validate()
		{
			return RvrToken_Validator.Validate(this.RvrToken);
		}
	}
	
	
    public class PostRequestParameter
    {
        public static ValidatorString RvrToken_Validator = new ValidatorString(null, null, null, false);
		public static ValidatorString GrantToken_Validator = new ValidatorString(null, null, null, true);
		/// <summary>
		/// A remembered recipient token
		/// </summary>
		[JsonProperty("rvrToken", NullValueHandling = NullValueHandling.Include)]
		public string RvrToken { get; set; }
		
		/// <summary>
		/// A grant token
		/// </summary>
		[JsonProperty("grantToken")]
		public string GrantToken { get; set; }
		
		public bool Validate()
		{
			return GrantToken_Validator.Validate(this.GrantToken);
		}
	}

    public class PostResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
				// Parsed once and cached, so later reads return the same object without reading
				// the consumed content stream again.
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
}
