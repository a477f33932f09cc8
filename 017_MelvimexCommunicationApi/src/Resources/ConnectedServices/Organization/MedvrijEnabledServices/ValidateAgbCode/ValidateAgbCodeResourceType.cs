/*
 * Sends an authenticated GET that places an AGB code in the path under
 * medvrij_enabled_services/validate and wraps the reply in a GetResponse with its status
 * unchecked. The code is checked for being blank, then the bearer token from the shared ApiClient
 * and any caller headers are added, and the cancellation token comes from the caller or the
 * client's factory.
 */
namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.ValidateAgbCode
{
    public class ValidateAgbCodeResourceType
    {
        /// <summary>
        /// Shared ApiClient that supplies the token, HttpClient, cancellation factory and
        /// ConfigureAwait flag.
        /// </summary>
        private readonly ApiClient proxy;

        internal ValidateAgbCodeResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        public string Url 
        {
            get {										
                return "connected_services/organization/medvrij_enabled_services/validate/{agb_code}";
            }
        }
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string agbCode, 
		System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), 
		System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
		System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            // Doubled braces keep the {agb_code} placeholder literal so that Replace can fill it
            // in.
            string url = $"connected_services/organization/medvrij_enabled_services/validate/{{agb_code}}";
            // Null, empty and whitespace-only codes throw ArgumentException before anything else
            // is checked.
            if (string.IsNullOrWhiteSpace(agbCode?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter agbCode cannot be null or empty!");
            }
            // The code is inserted unencoded: "12345678" gives
            // connected_services/organization/medvrij_enabled_services/validate/12345678, and a
            // '/' in the code adds a path segment.
            url = url.Replace("{agb_code}", agbCode.ToString());     
            var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // Without a token the call fails with InvalidOperationException, and nothing is sent.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Headers.Add checks names, so content headers such as Content-Type throw here.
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
                // Called only when the caller supplied no token, and it receives the finished
                // request.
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
            // Any status, including a failure, comes back inside the GetResponse; the caller
            // decides from StatusCode.
            return new GetResponse{
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
