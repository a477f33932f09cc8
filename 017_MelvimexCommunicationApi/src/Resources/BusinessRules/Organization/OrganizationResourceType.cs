/*
 * Sends an authenticated GET to business_rules/organization and wraps the raw reply in a
 * GetResponse from this namespace. The constructor gives the nested RuleById resource the same
 * ApiClient, so the whole chain shares one token, HttpClient and set of defaults. OAuthAccessToken
 * must be set before Get is called, or it throws before anything is sent. Extra headers follow
 * Authorization. The cancellation token is the caller's, else one from the client's factory.
 */
using Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById;
namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization
{
    public class OrganizationResourceType
    {
        /// <summary>
        /// Shared ApiClient that supplies the bearer token, HttpClient, cancellation factory and
        /// ConfigureAwait flag.
        /// </summary>
        private readonly ApiClient proxy;

        public RuleByIdResourceType RuleById { get; private set; }
        internal OrganizationResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
            // The child resource receives the same proxy, so it sees later changes to the token on
            // that client.
            this.RuleById = new RuleByIdResourceType(proxy);
        }
        /// <summary>
        /// Get builds its own copy of this path, so changing this property does not change the
        /// request.
        /// </summary>
        public string Url 
        {
            get {										
                return "business_rules/organization";
            }
        }
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(
		System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), 
		System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
		System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            // This relative path needs a BaseAddress on proxy.Client for HttpClient to send it.
            string url = $"business_rules/organization";     
            var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // A null or empty token raises InvalidOperationException, and no request goes out.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Header names are checked by Headers.Add, so content headers such as Content-Type
            // throw here.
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
                // Runs only when the caller gave no token, and it receives the finished request so
                // it can see the URL and headers.
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // Error statuses do not throw; the status, headers, reason and unread content are
            // copied for the caller to inspect.
            return new GetResponse{
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
