using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Functions.FunctionByUuid.Members.MemberByUuid;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid.Members
{
    /// <summary>
    /// Adds a member to the desired Function.
    /// </summary>
    public class MembersResourceType
    {
        private readonly ApiClient proxy;

		public MemberByUuidResourceType MemberByUuid { get; private set; }

        internal MembersResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			// MemberByUuid is built here, so every branch uses one client.
			MemberByUuid = new MemberByUuidResourceType(proxy);
        }

        public string Url
        {
            get
            {
                return "functions/{function_uuid}/members";
            }
        }


        /// <summary>
        /// 		
        /// Adds a member to the desired Function.<para/>
        /// NOTES:<br/>
        /// This action requires the user to authorize.<br/>
        /// This action requires the user to be authenticated. Please use bearer authentication to authenticate.<para/>
        /// Operation Id: post-functions-function-uuid-members<br/>
        /// This action requires the user to authorize. Call this action after authorization process is finished.<para/>
        /// </summary>
        /// <remarks>
        /// 		
        /// Part of response Status Code: 201<br/>
        /// Created. Function member data has been successfully stored.<para/>
        /// Part of response Status Code: 401<br/>
        /// Unauthorized. Authorization has been denied.<para/>
        /// Part of response Status Code: 403<br/>
        /// Forbidden action.<para/>
        /// Part of response Status Code: 404<br/>
        /// Specified resource was not found.<para/>
        /// Part of response Status Code: 422<br/>
        /// The server understands the content type of the request entity, and the syntax of the request entity is correct but was unable to process the contained instructions. The client should not repeat this request without modification.<para/>
        /// Part of response Status Code: 429<br/>
        /// The consumer has sent too many requests in a given amount of time. Retry after specified duration in the HTTP Retry-After header.<para/>
        /// Part of response Status Code: 500<br/>
        /// The server encountered an error while handling the request. This is a general failure scenario. There may be additional information provided within the standardized error response.<para/>
        /// </remarks>
        /// <param name="functionUuid">The uuid of a function.</param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken"/></param>
        /// <param name="completionOption"> The <see cref="System.Net.Http.HttpCompletionOption"/> to pass on to the <see cref="System.Net.Http.HttpClient"/>.</param>
        /// <param name="additionalHeaders">Allows to specify custom HTTP headers for the HTTP request message.</param>
        /// <returns>The <see cref="PostResponse"/></returns>
        #pragma warning disable 1998 // async call without await
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(string functionUuid, PostRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        #pragma warning restore 1998
        {
            // The function uuid goes in the path; the member goes in the body.
            string url_ = "functions/{function_uuid}/members";
            // A blank function uuid throws before the token is checked.
            if (string.IsNullOrWhiteSpace(functionUuid == null ? null : functionUuid.ToString())) throw new System.ArgumentException("Uri parameter functionUuid cannot be null or empty!");
            // The value is inserted without escaping.
            url_ = url_.Replace("{function_uuid}", functionUuid.ToString());

            var client_ = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url_);
            // A missing token throws instead of sending a request that would fail with 401.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                client_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            System.Net.Http.HttpResponseMessage response_;

            // Custom headers are appended; they do not replace existing ones.
            if (additionalHeaders != null)
            {
                foreach (var _ in additionalHeaders) client_.Headers.Add(_.Key, _.Value);
            }

            // A failed member check only reports through the handler, and the post is still sent.
            // A null body is serialized without being checked when no handler is set.
            if (proxy.OnValidationError != null) if (!contentBody.Validate()) proxy.OnValidationError(contentBody);

            // The body is written as JSON, with Member as "member".
            client_.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // Without a token the factory may provide one, built from this request.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(client_);

            if (cancellationToken.HasValue)
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // PostResponse has no typed content; a 201 reply gives only the status and raw
            // content.
            var response__ = new PostResponse { StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase };
            return response__;
        }
    }

}
