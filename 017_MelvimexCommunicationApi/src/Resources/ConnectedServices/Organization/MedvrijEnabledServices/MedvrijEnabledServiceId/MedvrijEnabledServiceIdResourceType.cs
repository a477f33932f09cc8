/*
 * Sends GET, POST, PATCH and DELETE requests for one Medvrij enabled service at a path built from
 * a caller-supplied id. Each method checks the id, fills it into the path template, adds the
 * bearer token from the shared ApiClient, then adds any caller headers. POST and PATCH may report
 * an invalid body through the client's OnValidationError and then serialize it to JSON. Last comes
 * the cancellation token, taken from the caller or the client's factory. Every reply is wrapped in
 * its typed response with its status unchecked, so error statuses return normally.
 */
namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId
{
    public class MedvrijEnabledServiceIdResourceType
    {
        /// <summary>
        /// The ApiClient shared with the other resource types; it supplies the token, HttpClient,
        /// validation callback, cancellation factory and ConfigureAwait flag.
        /// </summary>
        private readonly ApiClient proxy;

        internal MedvrijEnabledServiceIdResourceType(ApiClient proxy)
        {
            this.proxy = proxy;
        }
        /// <summary>
        /// Shows the unfilled template; none of the methods reads this property.
        /// </summary>
        public string Url 
        {
            get {										
                return "connected_services/organization/medvrij_enabled_services/{medvrij_enabled_service_id}";
            }
        }
        /// <summary>
        /// Fetches one service, wrapped in a GetResponse that parses the body only for status 200.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<GetResponse> Get(string medvrijEnabledServiceId, 
		System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), 
		System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
		System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            // The doubled braces in the interpolated string produce a literal
            // {medvrij_enabled_service_id}, which the Replace call below fills in.
            string url = $"connected_services/organization/medvrij_enabled_services/{{medvrij_enabled_service_id}}";
            // Null, empty and whitespace-only ids such as "  " throw ArgumentException before any
            // request is built.
            if (string.IsNullOrWhiteSpace(medvrijEnabledServiceId?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter medvrijEnabledServiceId cannot be null or empty!");
            }
            // The id is inserted as-is, without URL encoding: "abc" gives
            // connected_services/organization/medvrij_enabled_services/abc, and a '/' or '?' in
            // the id changes the path or query.
            url = url.Replace("{medvrij_enabled_service_id}", medvrijEnabledServiceId.ToString());     
            var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), url);
            // A missing token throws InvalidOperationException after the id check, so a blank id
            // is reported first.
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            // Headers.Add checks names, so a content header such as Content-Type throws here
            // rather than being set.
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
                // Runs only when the caller passed no token; the factory receives the finished
                // request.
                cancellationToken = proxy.DefaultCancelTokenFactory(requestMessage);
            }
            System.Net.Http.HttpResponseMessage response;
            // A token from either source selects the cancellable SendAsync overload; otherwise the
            // call cannot be cancelled through this method.
            if (cancellationToken.HasValue)
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption, cancellationToken.Value).ConfigureAwait(proxy.ConfigAwait);
            }
            else
            {
                response = await proxy.Client.SendAsync(requestMessage, completionOption).ConfigureAwait(proxy.ConfigAwait);
            }
            // The status, headers and reason are copied as they are; the body stays unread until
            // the caller asks for it.
            return new GetResponse{
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

        /// <summary>
        /// Sends the enabled flag of one service as a JSON POST body.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<PostResponse> Post(string medvrijEnabledServiceId, PostRequestParameter contentBody, 
		System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), 
		System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
		System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            string url = $"connected_services/organization/medvrij_enabled_services/{{medvrij_enabled_service_id}}";
            // The same id check as Get, so a blank id fails before the body is looked at.
            if (string.IsNullOrWhiteSpace(medvrijEnabledServiceId?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter medvrijEnabledServiceId cannot be null or empty!");
            }
            url = url.Replace("{medvrij_enabled_service_id}", medvrijEnabledServiceId.ToString());     
            var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("POST"), url);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if(additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // The body is validated only when OnValidationError is set; a failed check calls the
            // handler, and the request is sent anyway unless the handler throws.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // JsonMediaTypeFormatter serializes with Json.NET, so the JsonProperty names on
            // PostRequestParameter become the JSON keys, for example {"enabled":true}.
            requestMessage.Content = new System.Net.Http.ObjectContent(typeof(PostRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // Use default cancellation token if not provided
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // The body is attached first, so the factory receives a request that already has
                // its content.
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
            // The POST reply is wrapped without a status check, and PostResponse declares no typed
            // content.
            return new PostResponse{
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }

        /// <summary>
        /// Sends a partial update of one service's AGB code, auto-use flag or display name as a
        /// JSON PATCH body.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<PatchResponse> Patch(string medvrijEnabledServiceId, PatchRequestParameter contentBody, 
		System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), 
		System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
		System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            string url = $"connected_services/organization/medvrij_enabled_services/{{medvrij_enabled_service_id}}";
            // A blank id throws ArgumentException before the body or token is checked.
            if (string.IsNullOrWhiteSpace(medvrijEnabledServiceId?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter medvrijEnabledServiceId cannot be null or empty!");
            }
            url = url.Replace("{medvrij_enabled_service_id}", medvrijEnabledServiceId.ToString());     
            var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PATCH"), url);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
            if(additionalHeaders != null)
            {
                foreach (var additionalHeader in additionalHeaders)
                {
                    requestMessage.Headers.Add(additionalHeader.Key, additionalHeader.Value);
                }
            }
            // PatchRequestParameter.Validate always returns true, so for PATCH this handler is
            // never called.
            if (proxy.OnValidationError != null && !contentBody.Validate())
            {
                proxy.OnValidationError(contentBody);
            }
            // Properties marked NullValueHandling.Ignore are left out when null, so a body with
            // only AutoUse = true serializes as {"autoUse":true}.
            requestMessage.Content = new System.Net.Http.ObjectContent(typeof(PatchRequestParameter), contentBody, new System.Net.Http.Formatting.JsonMediaTypeFormatter());
            // Use default cancellation token if not provided
            if (!cancellationToken.HasValue && proxy.DefaultCancelTokenFactory != null)
            {
                // Content is attached before the factory runs, the same order as in Post.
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
            // Status codes are copied, not checked, so failures surface only through StatusCode.
            return new PatchResponse{
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
        /// <summary>
        /// Removes one service; the request has no body, and the reply is wrapped in a
        /// DeleteResponse.
        /// </summary>
        public virtual async System.Threading.Tasks.Task<DeleteResponse> Delete(string medvrijEnabledServiceId, 
		System.Nullable<System.Threading.CancellationToken> cancellationToken = default(System.Nullable<System.Threading.CancellationToken>), 
		System.Net.Http.HttpCompletionOption completionOption = System.Net.Http.HttpCompletionOption.ResponseContentRead,
		System.Collections.Generic.Dictionary<string, string> additionalHeaders = default)
        {
            string url = $"connected_services/organization/medvrij_enabled_services/{{medvrij_enabled_service_id}}";
            // Null, empty or whitespace ids throw ArgumentException before the request is built.
            if (string.IsNullOrWhiteSpace(medvrijEnabledServiceId?.ToString()))
            {
                throw new System.ArgumentException("Uri parameter medvrijEnabledServiceId cannot be null or empty!");
            }
            url = url.Replace("{medvrij_enabled_service_id}", medvrijEnabledServiceId.ToString());     
            // The id is placed unencoded in the path, as in the other three methods.
            var requestMessage = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), url);
            if (!string.IsNullOrEmpty(proxy.OAuthAccessToken))
            {
                requestMessage.Headers.Add("Authorization", "Bearer " + proxy.OAuthAccessToken);
            }
            else
            {
                throw new System.InvalidOperationException("This API call is secured with OAuth, you must provide an access token (set OAuthAccessToken before calling this method)");
            }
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
                // Used only when the caller gave no token; it sees the finished request.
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
            // A DELETE that fails on the server still returns normally; callers must read
            // StatusCode.
            return new DeleteResponse{
                StatusCode = response.StatusCode,
                RawContent = response.Content,
                RawHeaders = response.Headers,
                ReasonPhrase = response.ReasonPhrase
            };
        }
    }
}
