using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Geo.Phonenumbers.Validate
{
    /// <summary>
    /// Validates phone number.
    /// </summary>
    public class ValidateResourceType
    {
        private readonly ApiClient proxy;

        internal ValidateResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }

        public string Url
        {
            get
            {
                return "geo/phonenumbers/validate";
            }
        }


        /// <summary>
        /// 		
        /// Validates phone number.<para/>
        /// NOTES:<br/>
        /// This action requires the user to authorize.<br/>
        /// This action requires the user to be authenticated. Please use bearer authentication to authenticate.<para/>
        /// Operation Id: put-geo-phonenumbers-validate<br/>
        /// This action requires the user to authorize. Call this action after authorization process is finished.<para/>
        /// </summary>
        /// <remarks>
        /// 		
        /// Part of response Status Code: 200<br/>
        /// The phone number is valid and in a specific country.<para/>
        /// Part of response Status Code: 400<br/>
        /// Bad request.<para/>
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
        /// <returns>The <see cref="PutResponse"/></returns>
        #pragma warning disable 1998 // async call without await
        public virtual async System.Threading.Tasks.Task<PutResponse> Put(PutRequestParameter contentBody, System.Threading.CancellationToken? cancellationToken = null, System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead, Dictionary<string, string> additionalHeaders = null)
        #pragma warning restore 1998
        {
            // The path is relative, so the client's base address must be set for the request to
            // resolve.
            string url_ = "geo/phonenumbers/validate";
            var client_ = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PUT"), url_);
            // An empty or missing token fails here, before anything is sent, rather than getting a
            // 401 from the server.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                client_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            System.Net.Http.HttpResponseMessage response_;

            // Headers are added after Authorization, so a caller who passes another Authorization
            // entry makes the header hold two values instead of replacing it.
            if (additionalHeaders != null)
            {
                foreach (var _ in additionalHeaders) client_.Headers.Add(_.Key, _.Value);
            }

            // Validation runs only when a handler is set, and a failed check only reports through
            // the handler; the request is still sent. A null contentBody throws here only when a
            // handler is set.
            if (proxy.OnValidationError != null) if (!contentBody.Validate()) proxy.OnValidationError(contentBody);

            // The body is serialized with a new JSON formatter on each call, using
            // Newtonsoft.Json.
            client_.Content = new System.Net.Http.ObjectContent(typeof(PutRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());

            // A token the caller passes always wins; the factory is asked only when none is given,
            // and it gets the finished request so it can base its token on it.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null) cancellationToken = proxy.DefaultCancelTokenFactory(client_);

            if (cancellationToken.HasValue)
            {
                // ConfigAwait decides whether the rest of the method resumes on the captured
                // context.
                response_ = await proxy.Client.SendAsync(client_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response_ = await proxy.Client.SendAsync(client_, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }

            // Every status code is returned, not thrown; callers must check StatusCode. The raw
            // content stays unread here.
            var response__ = new PutResponse { StatusCode = response_.StatusCode, RawContent = response_.Content, RawHeaders = response_.Headers, ReasonPhrase = response_.ReasonPhrase };
            return response__;
        }
    }

}
