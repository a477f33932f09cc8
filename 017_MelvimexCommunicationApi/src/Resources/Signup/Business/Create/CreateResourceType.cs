/*
 * Calls the business signup create endpoint, where both calls are secured with a bearer token from
 * the shared ApiClient. Get passes the signup token in the query string. Post sends it as a JSON
 * body together with administrator, organization and feature data. Both throw before sending when
 * no access token is set, and both return the raw status, headers and body without checking the
 * status.
 */
using System.Net;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Net.Http.Formatting;
using HttpUtility = System.Web.HttpUtility;
using Task = System.Threading.Tasks.Task;
using Models = Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Signup.Business.Create
{
  /// <summary>
  /// The 'CreateResourceType' resource
  /// </summary>
  public class CreateResourceType
    {
        /// <summary>
        /// Shared ApiClient that supplies the HTTP client, access token, callbacks and await
        /// setting for every call.
        /// </summary>
        private readonly ApiClient proxy;

        internal CreateResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
 
        /// <summary>
        /// The url of this resource type.
        /// </summary>
        public string Url
        {
            get { return "signup/business/create"; }
        }

        /// <summary>
        /// Signup business, start new organization with trial license. When the organization is created already, you'll get an error.
        /// </summary>

        public virtual async System.Threading.Tasks.Task<GetResponse> Get(
            string token,
            CancellationToken? cancellationToken = default(CancellationToken?), 
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            System.Collections.Generic.Dictionary<string, string> additionalHeaders = default(System.Collections.Generic.Dictionary<string, string>)
        )
        {
            string uri_ = "signup/business/create";
            string queryString_ = string.Empty;
            // A null, empty or whitespace token adds nothing and leaves the bare path. Otherwise
            // the text from ApiClient.GetAsString is URL-encoded, so if it yields a+b the pair
            // becomes token=a%2b. The ampersand branch never applies here because the query string
            // is still empty at this point.
            queryString_ += string.IsNullOrWhiteSpace(token == null ? null : ApiClient.GetAsString(token)) ? "" : (queryString_.Any() ? "&" : "") + "token=" + HttpUtility.UrlEncode(ApiClient.GetAsString(token)); 
            // The question mark is added only when a pair was built, for example
            // signup/business/create?token=a%2b.
            uri_ += queryString_.Any() ? "?" + queryString_ : "";


            var message_ = new HttpRequestMessage(new HttpMethod("GET"), uri_);

            // The access token is checked after the URI is built, and a blank signup token never
            // throws here. Only a missing access token throws, with InvalidOperationException.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                message_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            // These headers go on the request itself, where HttpRequestHeaders rejects content
            // headers such as Content-Type.
            if (additionalHeaders != null)
            {
                foreach (var entry in additionalHeaders)
                {
                    message_.Headers.Add(entry.Key, entry.Value);
                }
            }

            // A cancellation token passed by the caller is used as is. Otherwise the ApiClient
            // factory, if set, derives one from the finished message.
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message_);
            }

            var response_ = cancellationToken.HasValue
                ? (await proxy.Client.SendAsync(message_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait))
                : (await proxy.Client.SendAsync(message_, completionOption).ConfigureAwait(proxy.ConfigAwait));

			// The body stays unread in RawContent until GetResponse.Content deserializes it.
			return new GetResponse()
            {
				StatusCode = response_.StatusCode,
				RawContent = response_.Content,
				RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
			};
        }

        /// <summary>
        /// Signup business, start new organization with trial license. When the organization is created already, you'll get an error.
        /// </summary>

        public virtual async System.Threading.Tasks.Task<PostResponse> Post(
            PostRequestParameter contentBody,
            CancellationToken? cancellationToken = default(CancellationToken?), 
            HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead,
            System.Collections.Generic.Dictionary<string, string> additionalHeaders = default(System.Collections.Generic.Dictionary<string, string>)
        )
        {
            string uri_ = "signup/business/create";
            var message_ = new HttpRequestMessage(new HttpMethod("POST"), uri_);

            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                message_.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }

            if (additionalHeaders != null)
            {
                foreach (var entry in additionalHeaders)
                {
                    message_.Headers.Add(entry.Key, entry.Value);
                }
            }

            // Invalid bodies are reported to OnValidationError and then still sent. A null
            // contentBody throws here only when a handler is set.
            if (proxy.OnValidationError != null && !contentBody.Validate())
                proxy.OnValidationError(contentBody);

            // The JSON keys come from the JsonProperty attributes: token, administrator,
            // organization and features.
            message_.Content = new ObjectContent(typeof(PostRequestParameter), contentBody, new JsonMediaTypeFormatter());

            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                cancellationToken = proxy.DefaultCancelTokenFactory(message_);
            }

            var response_ = cancellationToken.HasValue
                ? (await proxy.Client.SendAsync(message_, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait))
                : (await proxy.Client.SendAsync(message_, completionOption).ConfigureAwait(proxy.ConfigAwait));

			return new PostResponse()
            {
				StatusCode = response_.StatusCode,
				RawContent = response_.Content,
				RawHeaders = response_.Headers,
                ReasonPhrase = response_.ReasonPhrase
			};
        }
  }
}
