/*
 * Sends an authenticated GET to the relative path business_rules and wraps the HTTP reply in a
 * GetResponse without checking its status. The constructor passes the same ApiClient to a nested
 * OrganizationResourceType, so both share one access token, HttpClient, cancellation factory and
 * ConfigureAwait setting. Set proxy.OAuthAccessToken before calling Get, or it throws before
 * anything goes over the network. Caller headers are added after Authorization. The cancellation
 * token comes from the caller, else from the client's factory, else there is none.
 */
using Melvimex.Communication.Api.Resources.BusinessRules.Organization;
namespace Melvimex.Communication.Api.Resources.BusinessRules
{
    public class BusinessRulesResourceType
    {
        /// <summary>
        /// Shared client that supplies the bearer token, the HttpClient, the default cancellation
        /// factory and the ConfigureAwait flag for every call this type makes.
        /// </summary>
        private readonly ApiClient proxy;

        public OrganizationResourceType Organization { get; private set; }
        internal BusinessRulesResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child resource gets the same proxy, so a token set once serves both levels.
            this.Organization = new OrganizationResourceType(proxy);
        }
        /// <summary>
        /// Get does not read this property; it builds the same literal path itself, so a change
        /// here does not reach the request.
        /// </summary>
        public string Url 
        {
            get {										
                return "business_rules";
            }
        }
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(
		System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), 
		System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
		System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            // The path is relative, so HttpClient can send it only if proxy.Client has a
            // BaseAddress.
            string url = $"business_rules";     
            var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // An empty or null token fails with InvalidOperationException before the request is
            // sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Headers.Add checks header names, so a content header such as Content-Type passed
            // here throws instead of being added.
            if(additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // Use default cancellation token if not provided
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // The factory receives the finished request, with its URL and all headers, and
                // runs only when the caller passed no token.
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            // A token from either source selects the cancellable SendAsync overload.
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // The status is copied rather than checked, so 4xx and 5xx replies return normally,
            // and the body is parsed later by GetResponse.Content.
            return new GetResponse{
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
