using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Functions.FunctionByUuid.Members;

namespace Melvimex.Communication.Api.Resources.Functions.FunctionByUuid
{
    /// <summary>
    /// Gets the desired Function.
    /// </summary>
    public class FunctionByUuidResourceType
    {
        private readonly ApiClient proxy;

		public MembersResourceType Members { get; private set; }

        internal FunctionByUuidResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
			// Members is bound to the same client; the function uuid is passed on each call.
			Members = new MembersResourceType(proxy);
        }

        public string Url
        {
            get
            {
                return "functions/{function_uuid}";
            }
        }


        /// <summary>
        /// 		
        /// Gets the desired Function.<para/>
        /// NOTES:<br/>
        /// This action requires the user to authorize.<br/>
        /// This action requires the user to be authenticated. Please use bearer authentication to authenticate.<para/>
        /// Operation Id: get-functions-function-uuid<br/>
        /// This action requires the user to authorize. Call this action after authorization process is finished.<para/>
        /// </summary>
        /// <remarks>
        /// 		
        /// Part of response Status Code: 200<br/>
        /// The Function data is returned.<para/>
        /// Part of response Status Code: 401<br/>
        /// Unauthorized. Authorization has been denied.<para/>
        /// Part of response Status Code: 403<br/>
        /// Forbidden action.<para/>
        /// Part of response Status Code: 404<br/>
        /// Specified resource was not found.<para/>
        /// Part of response Status Code: 429<br/>
        /// The consumer has sent too many requests in a given amount of time. Retry after specified duration in the HTTP Retry-After header.<para/>
        /// Part of response Status Code: 500<br/>
        /// The server encountered an error while handling the request. This is a general failure scenario. There may be additional information provided within the standardized error response.<para/>
        /// </remarks>
        /// <param name="functionUuid">The uuid of a function.</param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken"/></param>
        /// <param name="completionOption"> The <see cref="System.Net.Http.HttpCompletionOption"/> to pass on to the <see cref="System.Net.Http.HttpClient"/>.</param>
        /// <param name="additionalHeaders">Allows to specify custom HTTP headers for the HTTP request message.</param>
        /// <returns>The <see cref="GetResponse"/></returns>
        #pragma warning disable 1998 // async call without await
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string functionUuid, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        #pragma warning restore 1998
        {
            // The template placeholder is filled from functionUuid below.
            string url_ = "functions/{function_uuid}";
            // Null, empty or whitespace-only values throw ArgumentException before any request is
            // built.
            if (string.IsNullOrWhiteSpace(functionUuid == null ? null : functionUuid.ToString())) throw new System.ArgumentException("Uri parameter functionUuid cannot be null or empty!");
            // The value is put in as is, with no escaping, so characters such as '/' or '?' change
            // the path.
            url_ = url_.Replace("{function_uuid}", functionUuid.ToString());

            var client_ = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url_);
            // Token check runs after the uuid check, so a bad uuid is reported first.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                client_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            System.Net.Http.HttpResponseMessage response_;

            if (additionalHeaders != null)
            {
                foreach (var _ in additionalHeaders) client_.Headers.Add(_.Key, _.Value);
            }

            // The caller's token wins; the factory is only a fallback.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(client_);

            if (cancellationToken.HasValue)
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // A 404 for an unknown uuid comes back as a status, not as an exception.
            var response__ = new GetResponse { StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase };
            return response__;
        }
    }

}
