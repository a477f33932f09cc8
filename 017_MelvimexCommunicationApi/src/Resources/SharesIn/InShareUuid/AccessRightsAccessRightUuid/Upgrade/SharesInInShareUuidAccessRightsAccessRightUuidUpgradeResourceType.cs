/*
 * Requests an upgrade of one access right in an incoming share by POSTing the wanted access type,
 * and optionally a phone number, as JSON to the upgrade path. UpgradeResourceType.Post checks and
 * fills both path identifiers and adds the bearer token from the shared ApiClient plus any extra
 * headers. It then validates the body when a handler is set and sends it. The reply is wrapped
 * without typed parsing, so callers inspect its status, headers and raw content.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.AccessRightsAccessRightUuid.Upgrade
{
    public class UpgradeResourceType
    {
        private readonly ApiClient proxy;

        internal UpgradeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Unfilled template; Post substitutes both placeholders itself.
        /// </summary>
        public string Url { get { return "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}/upgrade"; } }

        
		
        /// <summary>
        /// Upgrade an access right
        /// </summary>
        /// <param name="inShareUuid">UUID of the share</param>
        /// <param name="accessRightUuid">UUID of the access right</param>
        public virtual async Task<PostResponse> Post(string inShareUuid, string accessRightUuid, PostRequestParameter contentBody, CancellationToken? cancellationToken = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        {
			string uri = "shares_in/{in_share_uuid}/access_rights/{access_right_uuid}/upgrade";
			if (string.IsNullOrWhiteSpace(inShareUuid?.ToString())) { throw new ArgumentException("Uri parameter inShareUuid cannot be null or empty!"); }
			uri = uri.Replace("{in_share_uuid}", inShareUuid.ToString());
			if (string.IsNullOrWhiteSpace(accessRightUuid?.ToString())) { throw new ArgumentException("Uri parameter accessRightUuid cannot be null or empty!"); }
			uri = uri.Replace("{access_right_uuid}", accessRightUuid.ToString());

			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod("POST"), uri);
			if (!string.IsNullOrEmpty(proxy.OAuthAccessToken)) { request.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken); }
			else { throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)"); }

			// Post has no dedicated header parameter. Any per-request header beyond Authorization
			// therefore has to come through additionalHeaders, including the challenge token that
			// the access-right Post reply says to pass here.
			if (additionalHeaders != null) { foreach (var item in additionalHeaders) { request.Headers.Add(item.Key, item.Value); } }

			// Only AccessRightType is validated; the callback fires on failure, but the POST is
			// still sent.
			if (proxy.OnValidationError != null && !contentBody.Validate()) proxy.OnValidationError(contentBody);
			request.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
			if (cancellationToken == null && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory.Invoke(request);
			// Non-success replies do not throw; the wrapper returned below carries the status code
			// for the caller to check.
			HttpResponseMessage response = cancellationToken.HasValue ? await proxy.Client.SendAsync(request, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait) : await proxy.Client.SendAsync(request, completionOption).ConfigureAwait(proxy.ConfigAwait);

			return new PostResponse() { StatusCode = response.StatusCode, RawContent = response.Content, RawHeaders = response.Headers, ReasonPhrase = response.ReasonPhrase };
        }
    }
	

    public class PostRequestParameter
    {
        /// <summary>
        /// Phonenumber is serialized as an explicit null when unset because of
        /// NullValueHandling.Include. Validate consults only the access-type validator.
        /// </summary>
        public static ValidatorBase AccessRightType_Validator = new ValidatorBase(true);
		public static ValidatorString Phonenumber_Validator = new ValidatorString(255, null, null, false);
		/// <summary>
		/// The type of access right to request
		/// </summary>
		[JsonProperty("accessRightType")]
		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public EAccessRightUpgradeType AccessRightType { get; set; }
		
		/// <summary>
		/// A phone number which the one-time password will be sent to
		/// </summary>
		[JsonProperty("phonenumber", NullValueHandling = NullValueHandling.Include)]
		public string Phonenumber { get; set; }
		
		public bool Validate()
		{
			return AccessRightType_Validator.Validate(this.AccessRightType);
		}
	}

    /// <summary>
    /// No Content override here, so the reply is read through its raw fields.
    /// </summary>
    public class PostResponse : Response {}
}
