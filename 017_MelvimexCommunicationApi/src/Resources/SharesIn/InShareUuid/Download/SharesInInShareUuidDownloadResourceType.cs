/*
 * Exchanges a file token for a download token within one incoming share. DownloadResourceType.Post
 * fills the share identifier into the path and adds the bearer token from the shared ApiClient and
 * any extra headers. It then validates the request body when a handler is set and POSTs it as
 * JSON. PostResponse keeps the raw reply and, only for a 200 status, parses a PostOKContent on
 * first access that holds the download token and its expiry in seconds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download
{
    public class DownloadResourceType
    {
        private readonly ApiClient proxy;

        internal DownloadResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url { get { return "shares_in/{in_share_uuid}/download"; } }

        
		
		
		
        /// <summary>
        /// Request a download token for a specific file
        /// </summary>
        /// <param name="inShareUuid">The share uid</param>
        public virtual async Task<PostResponse> Post(string inShareUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string uri = "shares_in/{in_share_uuid}/download";
			// This path has only one placeholder; a null, empty or whitespace share identifier
			// throws ArgumentException before any request is built.
			if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) { throw new ArgumentException("Uri parameter inShareUuid cannot be null or empty!"); }
			uri = uri.Replace("{in_share_uuid}", inShareUuid.ToString());

			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), uri);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) { request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken); }
			else { throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); }

			if (additionalHeaders != null) { foreach (var item in additionalHeaders) { request.Headers.Add(item.Key, item.Value); } }

			// Validate checks only Token, and with no handler registered the body is sent without
			// any check.
			if (proxy.OnValidationError != null && !contentBody.Validate()) proxy.OnValidationError(contentBody);
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
			// If the default factory returns no token, the send runs without cancellation.
			HttpResponseMessage response = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

			return new PostResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
		
		
		
    /// <inheritdoc />
    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Validate on the reply checks Token against this pattern. It accepts either three
        /// dot-separated segments of letters, digits and a few punctuation characters with the
        /// first starting eyJ, or Z followed by three dot-separated digit runs and a final segment
        /// that also allows '/', for example Z1.2.3.abc/d.
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);
		public static ValidatorNumber TokenExpirySeconds_Validator = new ValidatorNumber(null, null, false, null, false, true);
		/// <summary>
		/// Download token
		/// </summary>
		[JsonProperty("token")]
		public string Token { get; set; }
		
		/// <summary>
		/// Download token expiry (seconds)
		/// </summary>
		[JsonProperty("tokenExpirySeconds")]
		public long TokenExpirySeconds { get; set; }
		
		public bool Validate()
		{
			// Both checks must pass. TokenExpirySeconds is a long, so a value absent from the JSON
			// deserializes as 0 and is then judged by its validator.
			return Token_Validator.Validate(this.Token) && TokenExpirySeconds_Validator.Validate(this.TokenExpirySeconds);
		}
	}
	
	
    public class PostRequestParameter
    {
        public static ValidatorString Token_Validator = new ValidatorString(null, null, null, true);
		/// <summary>
		/// A token for the file
		/// </summary>
		[JsonProperty("token")]
		public string Token { get; set; }
		
		public bool Validate()
		{
			return Token_Validator.Validate(this.Token);
		}
	}

    public class PostResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
				// Cached after the first parse so the consumed body is not read twice; non-200
				// replies leave the cache null.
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
