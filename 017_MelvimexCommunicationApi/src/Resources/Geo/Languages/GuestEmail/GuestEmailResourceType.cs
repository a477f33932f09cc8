using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Geo.Languages.GuestEmail;

namespace Melvimex.Communication.Api.Resources.Geo.Languages.GuestEmail
{
    /// <summary>
    /// Retrieves language for anonymous guest.
    /// </summary>
    public class GuestEmailResourceType
    {
        private readonly ApiClient proxy;

        internal GuestEmailResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "geo/languages/guest_email";
            }
        }


        /// <summary>
        /// 		
        /// Retrieves language for anonymous guest.<para/>
        /// NOTES:<br/>
        /// This action requires the user to authorize.<br/>
        /// This action requires the user to be authenticated. Please use bearer authentication to authenticate.<para/>
        /// Operation Id: get-geo-languages-guest-email<br/>
        /// This action requires the user to authorize. Call this action after authorization process is finished.<para/>
        /// </summary>
        /// <remarks>
        /// 		
        /// Part of response Status Code: 200<br/>
        /// The languages are returned.<para/>
        /// Part of response Status Code: 401<br/>
        /// Unauthorized. Authorization has been denied.<para/>
        /// Part of response Status Code: 403<br/>
        /// Forbidden action.<para/>
        /// Part of response Status Code: 429<br/>
        /// The consumer has sent too many requests in a given amount of time. Retry after specified duration in the HTTP Retry-After header.<para/>
        /// Part of response Status Code: 500<br/>
        /// The server encountered an error while handling the request. This is a general failure scenario. There may be additional information provided within the standardized error response.<para/>
        /// </remarks>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken"/></param>
        /// <param name="completionOption"> The <see cref="System.Net.Http.HttpCompletionOption"/> to pass on to the <see cref="System.Net.Http.HttpClient"/>.</param>
        /// <param name="additionalHeaders">Allows to specify custom HTTP headers for the HTTP request message.</param>
        /// <returns>The <see cref="GetResponse"/></returns>
        #pragma warning disable 1998 // async call without await
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        #pragma warning restore 1998
        {
            // Relative path; the base address comes from the shared HttpClient.
            string url_ = "geo/languages/guest_email";
            var client_ = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url_);
            // Without a token the call throws InvalidOperationException and never reaches the
            // network.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                client_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            System.Net.Http.HttpResponseMessage response_;

            // Caller headers are added next to the bearer header; a duplicate Authorization key
            // adds a second value.
            if (additionalHeaders != null)
            {
                foreach (var _ in additionalHeaders) client_.Headers.Add(_.Key, _.Value);
            }

            // The default token factory is asked only when the caller passed no token.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(client_);

            if (cancellationToken.HasValue)
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Non-success codes come back as a response object instead of an exception; the body
            // is parsed later through Content.
            var response__ = new GetResponse { StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase };
            return response__;
        }
    }

}
