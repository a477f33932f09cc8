using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid.Members.MemberByUuid
{
    /// <summary>
    /// Removes a member from the desired Function.
    /// </summary>
    public class MemberByUuidResourceType
    {
        private readonly ApiClient proxy;

        internal MemberByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "functions/{function_uuid}/members/{member_uuid}";
            }
        }


        /// <summary>
        /// 		
        /// Removes a member from the desired Function.<para/>
        /// NOTES:<br/>
        /// This action requires the user to authorize.<br/>
        /// This action requires the user to be authenticated. Please use bearer authentication to authenticate.<para/>
        /// Operation Id: delete-functions-function-uuid-members-member-uuid<br/>
        /// This action requires the user to authorize. Call this action after authorization process is finished.<para/>
        /// </summary>
        /// <remarks>
        /// 		
        /// Part of response Status Code: 204<br/>
        /// No Content. The member was removed successfully.<para/>
        /// Part of response Status Code: 401<br/>
        /// Unauthorized. Authorization has been denied.<para/>
        /// Part of response Status Code: 403<br/>
        /// Forbidden action.<para/>
        /// Part of response Status Code: 429<br/>
        /// The consumer has sent too many requests in a given amount of time. Retry after specified duration in the HTTP Retry-After header.<para/>
        /// Part of response Status Code: 500<br/>
        /// The server encountered an error while handling the request. This is a general failure scenario. There may be additional information provided within the standardized error response.<para/>
        /// </remarks>
        /// <param name="functionUuid">The uuid of a function.</param>
        /// <param name="memberUuid">The uuid of a function&#x27;s member.</param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken"/></param>
        /// <param name="completionOption"> The <see cref="System.Net.Http.HttpCompletionOption"/> to pass on to the <see cref="System.Net.Http.HttpClient"/>.</param>
        /// <param name="additionalHeaders">Allows to specify custom HTTP headers for the HTTP request message.</param>
        /// <returns>The <see cref="DeleteResponse"/></returns>
        #pragma warning disable 1998 // async call without await
        public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(string functionUuid, string memberUuid, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        #pragma warning restore 1998
        {
            // Both placeholders must be filled; each is checked before it replaces its token.
            string url_ = "functions/{function_uuid}/members/{member_uuid}";
            // The function uuid is checked first, so when both are blank only it is reported.
            if (string.IsNullOrWhiteSpace(functionUuid == null ? null : functionUuid.ToString())) throw new System.ArgumentException("Uri parameter functionUuid cannot be null or empty!");
            // Inserted raw; path characters in the value are not escaped.
            url_ = url_.Replace("{function_uuid}", functionUuid.ToString());

            // A blank member uuid throws ArgumentException before the token is checked.
            if (string.IsNullOrWhiteSpace(memberUuid == null ? null : memberUuid.ToString())) throw new System.ArgumentException("Uri parameter memberUuid cannot be null or empty!");
            url_ = url_.Replace("{member_uuid}", memberUuid.ToString());

            var client_ = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), url_);
            // The token is checked after both uuids.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                client_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            System.Net.Http.HttpResponseMessage response_;

            // Extra headers are added after Authorization and cannot replace it.
            if (additionalHeaders != null)
            {
                foreach (var _ in additionalHeaders) client_.Headers.Add(_.Key, _.Value);
            }

            // The fallback token factory runs only when the caller passed no token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(client_);

            if (cancellationToken.HasValue)
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // A 204 and any error alike come back as a DeleteResponse; check StatusCode.
            var response__ = new DeleteResponse { StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase };
            return response__;
        }
    }

}
